/*
 * Keeps an undo/redo history of XmpSettings objects in an ArrayList, with curIdx marking the
 * active one. Add appends a new entry, drops every entry after the current one, skips a setting
 * equal to the current one, and subscribes to the new entry's SettingsChanged, so edits made in
 * place are passed on through this list's own SettingsChanged. Undo and Redo move curIdx and raise
 * that event with manual set to false. They also set a flag, so the next Add call after them only
 * clears the flag and stores nothing.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Quarevel.Misc;

namespace AldeFen.Processing.Settings
{
	public class XmpSettingsList: ArrayList
	{	
	    /// <summary>
	    /// Starts at 0 even while the list is empty, so CurrentSetting throws until something is
	    /// added.
	    /// </summary>
	    protected int curIdx;

        public XmpSettings CurrentSetting
        {
            get { return this[curIdx] as XmpSettings; }
            set { this[curIdx] = value; } 
        }

        public XmpSettings PreviousSetting
        {
            get
            {
                if (curIdx > 0)
                    return this[curIdx - 1] as XmpSettings;
                return null;
            }
            set { this[curIdx - 1] = value; }
        }

        public int CurrentIndex
        {
            get { return curIdx; }
        }

        public event QuarevelEvents.SettingsChangedHandler SettingsChanged;
        public void FireSettingsChangedEvent(bool manual)
        {
            if(SettingsChanged != null)
                SettingsChanged(manual);
        }

        protected void FireSettingsChangedEvent()
        {
            FireSettingsChangedEvent(true);
        }

        protected bool isUndoing = false;
        protected bool isRedoing = false;

        public XmpSettingsList()
		{
        }

        public XmpSettingsList(XmpSettings initialSettings): this()
        {
            Add(initialSettings);
        }

		public int Add(XmpSettings setting)
		{
            // Returns 0 here instead of a list index, as it does for a duplicate.
            if (isUndoing || isRedoing)
            {
                isUndoing = false;
                isRedoing = false;
                return 0;
            }

            if (Count > 0 && CurrentSetting.Equals(setting))
                return 0;

			// S'il y a des actions Ã  refaire, on les supprime de l'historique
			if((curIdx < Count-1))
			{
			    // Example: with Count 5 and curIdx 2, this removes the 2 entries at indices 3 and
			    // 4.
			    RemoveRange(curIdx+1, Count - curIdx - 1);
			}

			var ret = base.Add(setting);
			curIdx = Count-1;
			// Subscribes only to the entry just added, and only at the moment it is added.
			CurrentSetting.SettingsChanged += CurrentSettingSettingsChanged;
			return ret;
		}

	    public bool CanUndo
	    {
            get { return curIdx > 0; }
	    }

        public bool CanRedo
	    {
            get { return (curIdx < Count - 1 && Count > 0); }
	    }

        /// <summary>
        /// Even at index 0, the flag is set and the event fires, so the next Add is swallowed
        /// although nothing moved.
        /// </summary>
        public XmpSettings Undo()
        {
            isUndoing = true;
            if (CanUndo)
                curIdx--;
            FireSettingsChangedEvent(false);
            return CurrentSetting;
        }

        public XmpSettings Redo()
        {
            isRedoing = true;
            if (CanRedo)
                curIdx++;
            FireSettingsChangedEvent(false);
            return CurrentSetting;
        }

        /// <summary>
        /// Removes actions that were undone, and that can be redone, if not redone.
        /// </summary>
        public void RemoveRedoHistory()
        {
            // When the current entry is the last one, the count is 0 and nothing is removed.
            RemoveRange(curIdx + 1, Count - curIdx-1);
        }

        public XmpSettings LoadSettings(string xmpFileName)
        {
            XmpSettings settings = XmpSettings.GetSettingsForFile(xmpFileName);
            Add(settings);
            // The event fires even when Add skipped the setting because it was a duplicate or came
            // right after an Undo or Redo.
            FireSettingsChangedEvent(false);
            return settings;
        }

        public XmpSettings AddSettings(XmpSettings setting)
        {
            Add(setting);
            FireSettingsChangedEvent(false);
            return setting;
        }

        public XmpSettings SetDefault()
        {
            // The current entry is copied before it is changed, so the entry already in history
            // keeps its old values; unlike AddSettings, no event is fired here.
            XmpSettings newSettings = CurrentSetting.GetCopy();
            newSettings.SetDefault();
            Add(newSettings);
            return newSettings;
        }

        public XmpSettings SetSticky()
        {
            XmpSettings newSettings = CurrentSetting.GetCopy();
            newSettings.SetSticky();
            Add(newSettings);
            return newSettings;            
        }

        void CurrentSettingSettingsChanged(bool manual)
        {
            FireSettingsChangedEvent(manual);
        }
    }
}
