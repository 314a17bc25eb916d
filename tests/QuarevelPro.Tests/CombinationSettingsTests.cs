using Quarevel.Misc;
using Xunit;

namespace QuarevelPro.Tests
{
    public class CombinationSettingsTests
    {
        [Fact]
        public void AlignmentSavedByTheMergeDialogIsReadBackWarpedWhenPerspectiveIsOn()
        {
            const string caseName = "TestGenerateHDR";
            RegistryAccess.CombinationSettings.SetAlignmentBaseType(caseName, EAlignmentType.MatchFeatures);
            RegistryAccess.CombinationSettings.SetAlignmentPerspective(caseName, false);
            Assert.Equal(EAlignmentType.MatchFeatures, RegistryAccess.CombinationSettings.GetAlignmentType(caseName));

            RegistryAccess.CombinationSettings.SetAlignmentPerspective(caseName, true);
            Assert.Equal(EAlignmentType.WarpImage, RegistryAccess.CombinationSettings.GetAlignmentType(caseName));
        }
    }
}
