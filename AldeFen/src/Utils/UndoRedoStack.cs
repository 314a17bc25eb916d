using System.Collections.Generic;
using System;
using System.Drawing;

namespace AldeFen.Utils
{
	/// <summary>
	/// Undo/redo stack
	/// </summary>
	public class UndoRedoStack : IDisposable
	{
		/// <summary>
		/// External class used to manage undo/redo actions
		/// </summary>
		public class UndoRedoObject : IDisposable
		{
			#region Properties
			public string UndoText { get; set; }
			public string RedoText { get; set; }
			public PhotoImage StepImage { get; set; }
			public Quarevel.Misc.PBuffer ImageBuffer { get; set; }
			public Size ImageSize { get; set; }
			public object Tag { get; set; }
			#endregion

			#region Constructors
			/// <summary>
			/// When imgBuff is null the buffer and size are taken from img, so img must then be
			/// non-null; a caller passing both null gets a NullReferenceException.
			/// </summary>
			public UndoRedoObject(string undoText, string redoText, PhotoImage img, Quarevel.Misc.PBuffer imgBuff, Size imgSize, object tag)
			{
				UndoText = undoText;
				RedoText = redoText;
				StepImage = img;
				if (imgBuff != null)
				{
					ImageBuffer = imgBuff;
					ImageSize = imgSize;
				}
				else
				{
					// A new reference to the image's buffer is kept, so the step and its image
					// each hold their own handle to dispose.
					ImageBuffer = StepImage.ImageBuffer.GetNewRef();
					ImageSize = StepImage.Size;
				}
				Tag = tag;
			}
			public UndoRedoObject(string undoText, string redoText, PhotoImage img, object tag)
				: this(undoText, redoText, img, null, Size.Empty, tag)
			{
			}
			public UndoRedoObject(string undoText, string redoText, PhotoImage img)
				: this(undoText, redoText, img, null)
			{
			}
			public UndoRedoObject(string undoText, string redoText, Quarevel.Misc.PBuffer imgBuff, Size imgSize)
				: this(undoText, redoText, null, imgBuff, imgSize, null)
			{
			}
			public UndoRedoObject(string undoText, PhotoImage img)
				: this(undoText, null, img, null)
			{
			}
			#endregion

			#region IDisposable Members

			/// <summary>
			/// Disposes both the image and the buffer; once the step is added to a stack, the stack
			/// owns them.
			/// </summary>
			public void Dispose()
			{
				if (StepImage != null)
					StepImage.Dispose();

				if (ImageBuffer != null)
					ImageBuffer.Dispose();
			}

			#endregion
		}

		/// <summary>
		/// Index 0 holds the initial state and is never removed by Truncate or AddAction, so the
		/// list is never empty until Dispose.
		/// </summary>
		private List<UndoRedoObject> stackList;
		/// <summary>
		/// Points at the current state; entries after it are redoable. It starts at 0, the initial
		/// state.
		/// </summary>
		int listPointer;

		/// <summary>
		/// Initializes an undo/redo stack
		/// </summary>
		/// <param name="initStack">Actual, irremovable initial state</param>
		public UndoRedoStack(UndoRedoObject initStack)
		{
			stackList = new List<UndoRedoObject>();
			stackList.Add(initStack);
		}
		/// <summary>
		/// Initializes an undo/redo stack using a starting image
		/// </summary>
		/// <param name="initialPhoto">Initial image</param>
		public UndoRedoStack(PhotoImage initialPhoto)
            : this(new UndoRedoObject(string.Empty, initialPhoto))
        {
        }

		public bool CanUndo
		{
			get
			{
				// Undo needs a state before the pointer, so it is false while only the initial
				// state exists.
				return stackList != null && stackList.Count > 1 && listPointer > 0;
			}
		}
		public bool CanRedo
		{
			get
			{
				return stackList != null && stackList.Count > 1 && listPointer < (stackList.Count - 1);
			}
		}
		public UndoRedoObject CurrentAction
		{
			get
			{
				return stackList[listPointer];
			}
		}
		public UndoRedoObject NextAction
		{
			get
			{
				if (CanRedo)
					return stackList[listPointer + 1];

				return null;
			}
		}
		public UndoRedoObject PreviousAction
		{
			get
			{
				if (CanUndo)
					return stackList[listPointer - 1];

				return null;
			}
		}
		/// <summary>
		/// Returns null for an out-of-range index instead of throwing.
		/// </summary>
		public UndoRedoObject GetActionAtIndex(int idx)
		{
			if (idx >= 0 && idx < stackList.Count)
			{
				return stackList[idx];
			}
			return null;
		}
		/// <summary>
		/// Removes all the actions being redoable
		/// </summary>
		private void RemoveRedoActions()
		{
			// Removes from the end of the live range one at a time, disposing each step before
			// dropping it.
			while (listPointer + 1 < stackList.Count)
			{
				stackList[listPointer + 1].Dispose();
				stackList.RemoveAt(listPointer + 1);
			}
		}
		/// <summary>
		/// Truncates actions of the stack after specified index
		/// </summary>
		/// <param name="idx">Index at which to truncate</param>
		public void Truncate(int idx)
		{
			// An index outside the list is ignored. Truncate(0) leaves only the initial state.
			if (idx >= 0 && idx < stackList.Count)
			{
				listPointer = idx;
				RemoveRedoActions();
			}
		}
		/// <summary>
		/// Adds a new action to the action stack, and removes any action later in that stack
		/// </summary>
		/// <param name="action">New action to add</param>
		public void AddAction(UndoRedoStack.UndoRedoObject action)
		{
			// Adding after one or more undos drops the redoable steps, as in any linear history.
			bool NoRedoActions = (listPointer == stackList.Count - 1);

			if (!NoRedoActions)
			{
                RemoveRedoActions();
			}

			stackList.Add(action);
			listPointer++;
		}
		/// <summary>
		/// Undos last action if possible
		/// </summary>
		/// <returns>Object specifying the step to undo, null otherwise</returns>
		public UndoRedoObject Undo()
		{
			if (CanUndo)
			{
				// The pointer moves first, so the returned step is the state to restore, not the
				// one undone.
				return stackList[--listPointer];
			}

			return null;
		}
		/// <summary>
		/// Redos an action if possible
		/// </summary>
		/// <returns>Object specifying the step to redo, null otherwise</returns>
		public UndoRedoObject Redo()
		{
			if (CanRedo)
			{
				return stackList[++listPointer];
			}

			return null;
		}

		/// <summary>
		/// Disposes every step, including the initial one, and leaves the stack unusable
		/// afterwards.
		/// </summary>
		public void Dispose()
		{
			while (stackList.Count > 0)
			{
				UndoRedoObject action = stackList[0];

				if (action != null)
					action.Dispose();

				stackList.RemoveAt(0);
			}

			stackList = null;
		}
	}
}
