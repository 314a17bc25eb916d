using System.Windows.Forms;
using Quarevel;
using Quarevel.Forms;
using Xunit;

namespace QuarevelPro.Tests
{
    [Collection("MainWindow")]
    public class StartTests
    {
        [Fact]
        public void ProgramStartOpensTheMdiMainWindow()
        {
            var form = Program.CreateMainForm(new string[0]);
            form.Show();
            Application.DoEvents();
            Assert.Same(form, MainForm.Instance);
            Assert.True(form.IsMdiContainer);
            Assert.True(form.Visible);
            form.Close();
        }
    }
}
