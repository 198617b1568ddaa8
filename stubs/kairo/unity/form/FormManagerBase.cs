// Framework: the form stack and the frame loop (input, top form's update, every form's draw, surfaces).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using kairo.unity.ui;
using kairo.unity.surface;

namespace kairo.unity.form
{
	public class FormManagerBase
	{
		private static FormManagerBase current_;

		private readonly List<FormBase> forms_ = new List<FormBase>();
		private int targetFps_ = 30;
		private readonly Stopwatch clock_ = Stopwatch.StartNew();
		private long lastFrameTicks_ = -1;
		private double fps_;
		private bool drawing_;

		/// <summary>The newest manager made is the one forms push onto.</summary>
		public FormManagerBase()
		{
			current_ = this;
		}

		public static FormManagerBase GetCurrent()
		{
			return current_;
		}

		// ---- the stack ----

		public int GetFormsNum()
		{
			lock (forms_)
			{
				return forms_.Count;
			}
		}

		/// <summary>True once the last form has gone (the application should end).</summary>
		public bool IsEmpty()
		{
			return GetFormsNum() == 0;
		}

		/// <summary>Form i, counted from the bottom; null when out of range.</summary>
		public FormBase GetForm(int index)
		{
			lock (forms_)
			{
				return index >= 0 && index < forms_.Count ? forms_[index] : null;
			}
		}

		public int GetFormIndex(FormBase form)
		{
			lock (forms_)
			{
				return forms_.IndexOf(form);
			}
		}

		public FormBase GetTopForm()
		{
			lock (forms_)
			{
				return forms_.Count > 0 ? forms_[forms_.Count - 1] : null;
			}
		}

		private FormBase[] Snapshot()
		{
			lock (forms_)
			{
				return forms_.ToArray();
			}
		}

		/// <summary>Puts form on top and starts it.</summary>
		public bool Push(FormBase form)
		{
			if (form == null)
			{
				return false;
			}
			lock (forms_)
			{
				forms_.Remove(form);
				forms_.Add(form);
			}
			form.alive_ = true;
			bool ok = form.Init();
			TopChanged();
			return ok;
		}

		/// <summary>Puts form at index (counted from the bottom, clamped to the stack) and starts it.</summary>
		public bool Insert(int index, FormBase form)
		{
			if (form == null)
			{
				return false;
			}
			lock (forms_)
			{
				forms_.Remove(form);
				forms_.Insert(Math.Max(0, Math.Min(index, forms_.Count)), form);
			}
			form.alive_ = true;
			bool ok = form.Init();
			TopChanged();
			return ok;
		}

		/// <summary>Ends and removes the top form.</summary>
		public void Pop()
		{
			FormBase top = GetTopForm();
			if (top != null)
			{
				Remove(top);
			}
		}

		/// <summary>Ends and removes form wherever it is in the stack.</summary>
		public bool Remove(FormBase form)
		{
			lock (forms_)
			{
				if (!forms_.Remove(form))
				{
					return false;
				}
			}
			Finish(form);
			TopChanged();
			return true;
		}

		/// <summary>
		/// Makes form the only form. Forms above and below it end; if it was not on the stack (or
		/// reinit is set) it starts, otherwise it carries on as it was.
		/// </summary>
		public bool ChangeCurrentForm(FormBase form, bool reinit)
		{
			if (form == null)
			{
				return false;
			}
			bool present = GetFormIndex(form) >= 0;
			FormBase[] all = Snapshot();
			for (int i = all.Length - 1; i >= 0; i--)
			{
				if (all[i] == form)
				{
					continue;
				}
				lock (forms_)
				{
					forms_.Remove(all[i]);
				}
				Finish(all[i]);
			}
			if (!present)
			{
				lock (forms_)
				{
					forms_.Add(form);
				}
				form.alive_ = true;
				form.Init();
			}
			else if (reinit)
			{
				form.Init();
			}
			TopChanged();
			return true;
		}

		/// <summary>Ends every form, top first. With no form left the application ends.</summary>
		public bool RemoveAllForms()
		{
			FormBase[] all = Snapshot();
			lock (forms_)
			{
				forms_.Clear();
			}
			for (int i = all.Length - 1; i >= 0; i--)
			{
				Finish(all[i]);
			}
			return true;
		}

		private static void Finish(FormBase form)
		{
			form.alive_ = false;
			form.Finish();
		}

		// The soft keys show the labels of the form on top.
		private void TopChanged()
		{
			FormBase top = GetTopForm();
			if (top != null)
			{
				top.ApplySoftLabel();
			}
		}

		// ---- the frame loop ----

		public void SetTargetFps(int fps)
		{
			targetFps_ = fps;
		}

		public int GetTargetFps()
		{
			return targetFps_;
		}

		/// <summary>Frames per second achieved; a loop running faster than the target counts as the target.</summary>
		public long GetFps()
		{
			if (fps_ <= 0 || fps_ > targetFps_)
			{
				return targetFps_;
			}
			return (long)fps_;
		}

		/// <summary>Whether the screen is being recorded (never on the stand-in device).</summary>
		public bool IsCapturing()
		{
			return false;
		}

		/// <summary>Asks for a full repaint: every form, and the static layers of offscreen buffers.</summary>
		public void DrawAllForms()
		{
			Offscreen.InvalidateAll();
		}

		/// <summary>The application came back to the front: every form resumes.</summary>
		public virtual void Resume()
		{
			foreach (FormBase f in Snapshot())
			{
				f.Resume();
			}
		}

		protected virtual void PreUpdate()
		{
		}

		protected virtual void Updated()
		{
		}

		protected virtual void PreDraw()
		{
		}

		protected virtual void Drawn()
		{
		}

		/// <summary>
		/// One frame: queued UI actions, one touch step, the latched key state, the update of the top
		/// main-window form, then the draw of every form (bottom first) and of the surfaces. The
		/// strings drawn are in Graphics.drawnStrings_ until the next frame.
		/// </summary>
		public void Frame()
		{
			long now = clock_.ElapsedTicks;
			if (lastFrameTicks_ >= 0 && now > lastFrameTicks_)
			{
				fps_ = (double)Stopwatch.Frequency / (now - lastFrameTicks_);
			}
			lastFrameTicks_ = now;
			Graphics.BeginFrame();

			IApplication app = IApplication.GetCurrentApp();
			if (app != null)
			{
				app.RunQueuedUi();
			}
			Canvas canvas = Canvas.GetInstance();
			SurfaceManagerBase surfaces = canvas.GetSurfaceManager();
			if (surfaces != null && !IsEmpty())
			{
				surfaces.CheckScreenRotation(false);
			}
			canvas.DispatchTouch();
			canvas.DecideKeyState();
			if (IsEmpty())
			{
				return;
			}

			FormBase target = null;
			FormBase[] all = Snapshot();
			for (int i = all.Length - 1; i >= 0 && target == null; i--)
			{
				if (all[i].CheckMainWindow())
				{
					target = all[i];
				}
			}
			if (target == null)
			{
				target = all[all.Length - 1];
			}
			PreUpdate();
			target.Update();
			Updated();
			if (IsEmpty())
			{
				return;
			}
			Draw(canvas.GetGraphics(), surfaces);
		}

		private void Draw(Graphics g, SurfaceManagerBase surfaces)
		{
			if (drawing_)
			{
				return;
			}
			drawing_ = true;
			try
			{
				g.Reset();
				if (surfaces != null)
				{
					surfaces.ClearComponents();
				}
				PreDraw();
				foreach (FormBase f in Snapshot())
				{
					g.Reset();
					f.Draw(g);
				}
				Drawn();
				Canvas.GetInstance().UpdateSoftLabel();
				g.Reset();
				if (surfaces != null)
				{
					surfaces.Draw(g);
				}
			}
			finally
			{
				drawing_ = false;
			}
		}
	}
}
