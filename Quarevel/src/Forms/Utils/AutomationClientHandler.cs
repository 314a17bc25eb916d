using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using Quarevel.Misc;

namespace Quarevel.Forms.Utils
{
	/// <summary>
	/// The program's side of the automation pipe, served when it is started with -fromClient: keeps
	/// the properties a client sets, hands its tone-map request to the main window and answers its
	/// wait for an event. The line protocol is described at the top of the export plug-in's
	/// QuarevelClient. Requests are raised on the thread that called Start (the UI thread).
	/// </summary>
	public class AutomationClientHandler : IDisposable
	{
		public const string PipeName = "QuarevelAutomation";

		private readonly string pipeName;
		private readonly object sync = new object();
		private readonly Dictionary<string, string> properties = new Dictionary<string, string>();
		private readonly List<AutomationEventArgs> events = new List<AutomationEventArgs>();
		private SynchronizationContext context;
		private NamedPipeServerStream pipe;
		private bool disposed;

		public AutomationClientHandler() : this(PipeName) { }

		public AutomationClientHandler(string pipeName)
		{
			this.pipeName = pipeName;
			this.SourceFiles = new string[0];
		}

		/// <summary>
		/// A client sent "tonemap": Args hold the source files to merge into HDR and tone map.
		/// </summary>
		public event EventHandler<AutomationEventArgs> ToneMapRequested;

		/// <summary>
		/// A client sent "quit".
		/// </summary>
		public event EventHandler QuitRequested;

		public bool Connected { get; private set; }

		public string[] SourceFiles { get; private set; }

		public bool HideMainForm { get { return this.BoolProperty("HideMainForm", false); } }

		public bool IsForC1 { get { return this.BoolProperty("IsForC1", false); } }

		public bool UseSharedMemory { get { return this.HasProperty("UseSharedMemory"); } }

		/// <summary>
		/// A preset-only run (plug-in batch) applies a preset without asking the user anything.
		/// </summary>
		public bool PresetOnly { get { return this.BoolProperty("PresetOnly", false); } }

		public bool IsInteractive { get { return !this.PresetOnly; } }

		/// <summary>
		/// Auto-saving back to a client that is neither the catalogue (IsForC1) nor a shared-memory one.
		/// </summary>
		public bool CalledFromPSPlugin
		{
			get { return this.HasProperty("CloseOnSave") && !this.UseSharedMemory && !this.IsForC1; }
		}

		/// <summary>
		/// The method number the client asks for (property ProcessingMethod), or -1.
		/// </summary>
		public int ProcessingMethod
		{
			get { return this.HasProperty("ProcessingMethod") ? this.IntProperty("ProcessingMethod") : -1; }
		}

		/// <summary>
		/// The slider values the client asks for (property ProcessingSettings, numbers separated by
		/// commas), or null.
		/// </summary>
		public float[] ProcessingSettings
		{
			get
			{
				if (!this.HasProperty("ProcessingSettings"))
					return null;
				return Array.ConvertAll(this.Property("ProcessingSettings").Split(','), v => float.Parse(v, CultureInfo.InvariantCulture));
			}
		}

		/// <summary>
		/// Saves the image window's photo where the client asked (OutputFileName, OutputFileBits, OutputJpegQuality),
		/// then runs afterSave and reports "Save" for the step, or "FAIL" when it can't be saved.
		/// </summary>
		public void AutoSaveFile(DisplayableImageForm form, string stateName, MethodInvoker afterSave)
		{
			try
			{
				string fileName = this.Property("OutputFileName");
				string extension = Path.GetExtension(fileName).ToLowerInvariant();
				form.Photo.FileName = fileName;
				if (this.HasProperty("OutputFileBits") && this.IntProperty("OutputFileBits") == 8 && form.Photo.BitsPerSample == 16)
					form.Photo.From16To8();
				bool saved = extension == ".jpg" || extension == ".jpeg"
					? form.Photo.SaveAsJpeg(this.HasProperty("OutputJpegQuality") ? this.IntProperty("OutputJpegQuality") : 100)
					: form.Photo.Save(extension == ".hdr" ? EImageFormatType.FileFormatHdr : EImageFormatType.FileFormatTiff);
				if (!saved)
					throw new IOException(string.Format(LocalText.TextMsgErrSaveFile, fileName));
				afterSave();
				this.EventOccurred(this, new AutomationEventArgs(stateName, "Save"));
			}
			catch (Exception e)
			{
				this.EventOccurred(this, new AutomationEventArgs(stateName, "FAIL", e.Message));
			}
		}

		public void Start()
		{
			this.context = SynchronizationContext.Current;
			Thread thread = new Thread(this.Serve);
			thread.IsBackground = true;
			thread.Name = "Automation pipe";
			thread.Start();
		}

		public bool HasProperty(string name)
		{
			lock (this.sync)
				return this.properties.ContainsKey(name);
		}

		public string Property(string name)
		{
			lock (this.sync)
			{
				string value;
				if (!this.properties.TryGetValue(name, out value))
					throw new KeyNotFoundException("Missing property " + name);
				return value;
			}
		}

		public bool BoolProperty(string name)
		{
			return bool.Parse(this.Property(name));
		}

		public bool BoolProperty(string name, bool defaultValue)
		{
			return this.HasProperty(name) ? this.BoolProperty(name) : defaultValue;
		}

		public int IntProperty(string name)
		{
			return int.Parse(this.Property(name), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Reports a step's event to the client; a client waiting for it (or for anything, on
		/// "CANCEL" and "FAIL") gets it now, otherwise it is kept for its next wait.
		/// </summary>
		public void EventOccurred(object sender, AutomationEventArgs args)
		{
			lock (this.sync)
			{
				this.events.Add(args);
				Monitor.PulseAll(this.sync);
			}
		}

		public void Dispose()
		{
			lock (this.sync)
			{
				this.disposed = true;
				Monitor.PulseAll(this.sync);
			}
			if (this.pipe != null)
				this.pipe.Dispose();
		}

		private void Serve()
		{
			UTF8Encoding encoding = new UTF8Encoding(false);
			while (!this.disposed)
			{
				try
				{
					using (NamedPipeServerStream stream = new NamedPipeServerStream(this.pipeName, PipeDirection.InOut, 1))
					{
						this.pipe = stream;
						stream.WaitForConnection();
						this.Connected = true;
						StreamReader reader = new StreamReader(stream, encoding);
						StreamWriter writer = new StreamWriter(stream, encoding);
						string line;
						while ((line = reader.ReadLine()) != null)
						{
							writer.Write(this.Answer(line, reader) + "\n");
							writer.Flush();
						}
					}
				}
				catch (IOException)
				{
					// the client went away; wait for the next one
				}
				catch (ObjectDisposedException)
				{
				}
				this.Connected = false;
			}
		}

		private string Answer(string line, TextReader reader)
		{
			string[] parts = line.Split(new char[] { ' ' }, 2);
			string rest = parts.Length > 1 ? parts[1] : string.Empty;
			switch (parts[0])
			{
				case "set":
					string[] nameValue = rest.Split(new char[] { ' ' }, 2);
					lock (this.sync)
						this.properties[nameValue[0]] = nameValue.Length > 1 ? nameValue[1] : string.Empty;
					return "OK";
				case "tonemap":
					int count;
					if (!int.TryParse(rest, NumberStyles.None, CultureInfo.InvariantCulture, out count))
						return "FAIL tonemap needs the number of files";
					string[] files = new string[count];
					for (int i = 0; i < count; i++)
						files[i] = reader.ReadLine();
					EventHandler<AutomationEventArgs> toneMap = this.ToneMapRequested;
					if (toneMap == null)
						return "FAIL nothing here tone maps";
					lock (this.sync)
					{
						this.SourceFiles = files;
						this.events.Clear();
					}
					this.Post(() => toneMap(this, new AutomationEventArgs("ToneMapping", "tonemap", files)));
					return "OK";
				case "waitevent":
					string[] stateEvent = rest.Split(' ');
					if (stateEvent.Length != 2)
						return "FAIL waitevent needs a state and an event";
					return this.WaitForEvent(stateEvent[0], stateEvent[1]);
				case "quit":
					EventHandler quit = this.QuitRequested;
					if (quit != null)
						this.Post(() => quit(this, EventArgs.Empty));
					return "OK";
				default:
					return "FAIL unknown command " + parts[0];
			}
		}

		private string WaitForEvent(string stateName, string eventName)
		{
			lock (this.sync)
			{
				while (!this.disposed)
				{
					AutomationEventArgs found = this.events.Find(e => e.EventName == "CANCEL" || e.EventName == "FAIL"
						|| (e.StateName == stateName && e.EventName == eventName));
					if (found != null)
					{
						this.events.Remove(found);
						return found.EventName == "FAIL" ? ("FAIL " + found.StateName + ": " + string.Join(" ", found.Args)).TrimEnd() : found.EventName;
					}
					Monitor.Wait(this.sync);
				}
				return "CANCEL";
			}
		}

		private void Post(Action action)
		{
			if (this.context != null)
				this.context.Post(delegate { action(); }, null);
			else
				action();
		}
	}
}
