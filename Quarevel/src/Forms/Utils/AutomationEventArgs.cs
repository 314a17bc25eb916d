using System;

namespace Quarevel.Forms.Utils
{
	/// <summary>
	/// Something that happened in one step of an automated run ("HdrGeneration", "ToneMapping",
	/// "Blending"): "Save", "FAIL" (Args hold the reason) or "CANCEL"; for a tone-map request, the
	/// source files.
	/// </summary>
	public class AutomationEventArgs : EventArgs
	{
		public AutomationEventArgs(string stateName, string eventName, params string[] args)
		{
			this.StateName = stateName;
			this.EventName = eventName;
			this.Args = args ?? new string[0];
		}

		public string StateName { get; private set; }
		public string EventName { get; private set; }
		public string[] Args { get; private set; }
	}
}
