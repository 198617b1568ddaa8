// Framework: a form (screen) on the form stack — lifecycle hooks, soft labels, touch values.
using System.Collections.Generic;
using kairo.unity.ui;

namespace kairo.unity.form
{
	public class FormBase
	{
		public const int KEY_LEFT = Canvas.KEY_LEFT;
		public const int KEY_UP = Canvas.KEY_UP;
		public const int KEY_RIGHT = Canvas.KEY_RIGHT;
		public const int KEY_DOWN = Canvas.KEY_DOWN;
		public const int KEY_SELECT = Canvas.KEY_SELECT;

		private readonly int id_;
		// On the stack (between Init and Finish).
		internal bool alive_;
		private readonly string[] softLabels_ = new string[4];
		private bool softLabelSet_;
		// Values touch controls read and write when a form does not keep its own.
		private readonly Dictionary<int, int> touchValues_ = new Dictionary<int, int>();

		public FormBase(int id)
		{
			id_ = id;
		}

		public int GetId()
		{
			return id_;
		}

		public bool IsAlive()
		{
			return alive_;
		}

		/// <summary>Called when the form is pushed or made current.</summary>
		public virtual bool Init()
		{
			return true;
		}

		/// <summary>Called each frame while the form is on top.</summary>
		public virtual bool Update()
		{
			return true;
		}

		/// <summary>Called each frame for every form, bottom first.</summary>
		public virtual void Draw(Graphics g)
		{
		}

		/// <summary>Called when the application comes back to the front.</summary>
		public virtual bool Resume()
		{
			return true;
		}

		/// <summary>Called when the form leaves the stack.</summary>
		public virtual bool Finish()
		{
			return true;
		}

		/// <summary>False for overlays that only draw: the frame updates the top main window.</summary>
		public virtual bool CheckMainWindow()
		{
			return true;
		}

		public bool Push(FormBase form)
		{
			return FormManagerBase.GetCurrent().Push(form);
		}

		/// <summary>Takes this form off the stack.</summary>
		public bool Pop()
		{
			return FormManagerBase.GetCurrent().Remove(this);
		}

		public void SetSoftLabel()
		{
			SetSoftLabel(null, null, null, null);
		}

		public void SetSoftLabel(string left, string right)
		{
			SetSoftLabel(left, right, null, null);
		}

		/// <summary>Sets this form's soft key labels; the canvas takes them while the form is on top.</summary>
		public void SetSoftLabel(string left, string right, string soft3, string soft4)
		{
			softLabels_[0] = left;
			softLabels_[1] = right;
			softLabels_[2] = soft3;
			softLabels_[3] = soft4;
			softLabelSet_ = true;
			FormManagerBase man = FormManagerBase.GetCurrent();
			if (man != null && man.GetTopForm() == this)
			{
				ApplySoftLabel();
			}
		}

		// Hands this form's labels to the canvas (when it comes on top).
		internal void ApplySoftLabel()
		{
			if (softLabelSet_)
			{
				Canvas.GetInstance().SetSoftLabel(softLabels_[0], softLabels_[1], softLabels_[2], softLabels_[3]);
			}
		}

		public string GetSoftLabel(int index)
		{
			return softLabels_[index];
		}

		/// <summary>The value a touch control of type shows (index: its item).</summary>
		public virtual int GetTouchValue(int type, int index)
		{
			int v;
			return touchValues_.TryGetValue(type, out v) ? v : 0;
		}

		/// <summary>A touch control of type set value.</summary>
		public virtual void SetTouchValue(int type, int value)
		{
			touchValues_[type] = value;
		}
	}
}
