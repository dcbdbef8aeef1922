/*
 * Test helpers: reflection on the program's private members, and Modal, which answers the modal
 * dialogs and message boxes that a user action opens, one step at a time, from a WinForms timer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace DiagAnywhereUtility.Tests
{
	static class Ui
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
		public const string RegistryPath = "SOFTWARE\\Advantech\\DiagAnywhere Utility";

		public static T Get<T>(object o, string szName)
		{
			return (T)o.GetType().GetField(szName, All).GetValue(o);
		}

		public static void Set(object o, string szName, object value)
		{
			o.GetType().GetField(szName, All).SetValue(o, value);
		}

		public static object Call(object o, string szName, params object[] args)
		{
			return o.GetType().GetMethod(szName, All).Invoke(o, args);
		}

		public static void Click(object o, string szItem)
		{
			object item = o.GetType().GetField(szItem, All).GetValue(o);
			if (item is ToolStripItem)
				((ToolStripItem)item).PerformClick();
			else
				((Button)item).PerformClick();
		}

		/// <summary>The text of a Mono message box, or null for any other form.</summary>
		public static string MessageText(Form form)
		{
			FieldInfo fi = form.GetType().GetField("msgbox_text", All);
			return fi == null ? null : (string)fi.GetValue(form);
		}

		public static IEnumerable<Control> AllControls(Control parent)
		{
			foreach (Control c in parent.Controls) {
				yield return c;
				foreach (Control d in AllControls(c))
					yield return d;
			}
		}

		/// <summary>A program with no stored settings, as on the first run.</summary>
		public static FormMain StartFresh(Modal modal)
		{
			Registry.LocalMachine.DeleteSubKeyTree(RegistryPath, false);
			return Start(modal);
		}

		/// <summary>Shows FormMain; the registration prompt is cancelled and the trial notice confirmed.</summary>
		public static FormMain Start(Modal modal)
		{
			modal.Answer<DialogFormRegister>(f => f.DialogResult = DialogResult.Cancel);
			modal.Message(DialogResult.OK);
			FormMain form = new FormMain();
			form.Show();
			Pump(() => modal.Done, 10000);
			return form;
		}

		/// <summary>One favourites group; each row is "Name IP Pwd Tout Mac" (Mac may be left out).</summary>
		public static DataSet Group(string szGroup, params string[] szRows)
		{
			DataSet ds = new DataSet();
			DataTable dt = ds.Tables.Add(szGroup);
			foreach (string c in new[] { "Name", "IP", "Pwd", "Tout", "Mac", "WolPwd" })
				dt.Columns.Add(c);
			foreach (string szRow in szRows) {
				string[] f = szRow.Split(' ');
				dt.Rows.Add(f[0], f[1], f[2], f[3], f.Length > 4 ? f[4] : "", "");
			}
			return ds;
		}

		/// <summary>A first-run program whose favourites are ds.</summary>
		public static FormMain StartWith(Modal modal, DataSet ds)
		{
			FormMain form = StartFresh(modal);
			Set(form, "m_dataSetFavorites", ds);
			Call(form, "RefreshFavorites");
			return form;
		}

		/// <summary>A first-run program after Search the LAN with a one-second timeout.</summary>
		public static FormMain StartAndSearch(Modal modal)
		{
			FormMain form = StartFresh(modal);
			Get<int[]>(form, "m_iTimeout")[0] = 1000;
			Click(form, "toolStripButtonSearch");
			return form;
		}

		/// <summary>Closes the window without the prompts.</summary>
		public static void Stop(FormMain form)
		{
			Set(form, "m_bDataChanged", false);
			using (Modal modal = new Modal()) {
				modal.Message(DialogResult.Yes);
				form.Close();
			}
			form.Dispose();
		}

		public static void Pump(Func<bool> done, int iTimeout)
		{
			DateTime dtEnd = DateTime.Now.AddMilliseconds(iTimeout);
			while (!done() && DateTime.Now < dtEnd) {
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
		}
	}

	class Modal : IDisposable
	{
		private readonly Timer m_timer = new Timer();
		private readonly Queue<KeyValuePair<Predicate<Form>, Action<Form>>> m_steps = new Queue<KeyValuePair<Predicate<Form>, Action<Form>>>();
		private bool m_bBusy;
		private Form m_lastForm;
		private DateTime m_dtLast;
		private Exception m_failure;
		// Only the newest Modal answers; an outer one waits until the inner one is disposed.
		private static Modal s_current;
		private readonly Modal m_outer = s_current;
		public readonly List<string> Messages = new List<string>();

		public Modal()
		{
			s_current = this;
			m_timer.Interval = 50;
			m_timer.Tick += Tick;
			m_timer.Start();
		}

		public bool Done { get { return m_steps.Count == 0; } }

		/// <summary>The next modal form must be a T; the action answers it.</summary>
		public Modal Answer<T>(Action<T> action) where T : Form
		{
			m_steps.Enqueue(new KeyValuePair<Predicate<Form>, Action<Form>>(f => f is T && Ui.MessageText(f) == null, f => action((T)f)));
			return this;
		}

		/// <summary>The next modal form must be a message box; its text is recorded.</summary>
		public Modal Message(DialogResult result)
		{
			m_steps.Enqueue(new KeyValuePair<Predicate<Form>, Action<Form>>(f => Ui.MessageText(f) != null, f => {
				Messages.Add(Ui.MessageText(f));
				f.DialogResult = result;
			}));
			return this;
		}

		private void Tick(object sender, EventArgs e)
		{
			if (m_bBusy || s_current != this)
				return;
			Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
			// A form just answered may still be closing: it is left alone for half a second.
			if (top == null || (top == m_lastForm && DateTime.Now < m_dtLast.AddMilliseconds(500)))
				return;
			// A message box that no step expects is recorded and cancelled, so the test fails instead of hanging.
			if (m_steps.Count == 0 && Ui.MessageText(top) != null)
				Message(DialogResult.Cancel);
			if (m_steps.Count == 0 || !m_steps.Peek().Key(top))
				return;
			// Posted rather than run here, so that a modal loop the step opens gets its own ticks.
			m_bBusy = true;
			top.BeginInvoke(new MethodInvoker(() => {
				m_bBusy = false;
				m_lastForm = top;
				m_dtLast = DateTime.Now;
				try {
					m_steps.Dequeue().Value(top);
				} catch (Exception ex) {
					// A failed step ends the test: the form is closed and the failure rethrown at Dispose.
					m_failure = m_failure ?? ex;
					m_steps.Clear();
					top.DialogResult = DialogResult.Cancel;
				}
			}));
		}

		public void Dispose()
		{
			m_timer.Stop();
			m_timer.Dispose();
			s_current = m_outer;
			if (m_failure != null)
				throw new Exception("A modal step failed", m_failure);
		}
	}
}
