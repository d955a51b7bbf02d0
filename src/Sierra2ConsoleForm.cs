using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Sierra2.Backend;

namespace Sierra2
{
	public partial class Sierra2ConsoleForm : Form
	{
		#region Console

		public struct ListItem
		{
			public String Text;
			public Color  Color;

			public ListItem(String s, Color c)
			{
				Text = s;
				Color = c;
			}
		}

		const int MAX_LIST_ITEMS = 1000;

		List<ListItem> buffer = new List<ListItem>();
		bool list_paused;

		public Sierra2ConsoleForm()
		{
			InitializeComponent();

			ConsoleTrace.EnableConsole(AppendText);
		}

		public delegate void AppendTextDelegate(String s, Color c);

		public void AppendText(String s, Color c)
		{
			if (IsDisposed)
				return;

			// While paused, or while fewer than three lines are buffered, the line is only
			// buffered. Unpaused lines therefore reach the list in batches of four: three
			// buffered, then a fourth that flushes all of them.
			// Lines come from several threads, so the buffer is only touched under its lock.
			lock (buffer)
			{
				if (list_paused || buffer.Count < 3)
				{
					buffer.Add(new ListItem(s, c));
					return;
				}
			}

			// Invoke re-enters this method on the UI thread, where the buffer count still passes
			// the check above, so the flush runs there.
			if (FormConsole.InvokeRequired)
			{
				try
				{
					Invoke(new AppendTextDelegate(AppendText), s, c);
				}
				catch (ObjectDisposedException)
				{
					// okay, form is disposed already so ignore the message
				}
			}
			else
			{
				FormConsole.BeginUpdate();

				lock (buffer)
				{
					buffer.Add(new ListItem(s, c));
					foreach (var item in buffer)
					{
						FormConsole.Items.Add(item);
						// Dropping the oldest entry keeps the list at no more than MAX_LIST_ITEMS
						// lines.
						if (FormConsole.Items.Count > MAX_LIST_ITEMS)
							FormConsole.Items.RemoveAt(0);
						FormConsole.ScrollToBottom();
					}
					buffer.Clear();
				}

				FormConsole.EndUpdate();
			}
		}

		public void AppendText(String s)
		{
			AppendText(s, Color.Black);
		}

		private void button1_Click(object sender, EventArgs e)
		{
			list_paused = !list_paused;
			// Pausing first flushes what is buffered, so the view holds everything received up to
			// the pause.
			if (list_paused)
			{
				lock (buffer)
				{
					if (buffer.Count > 0)
					{
						FormConsole.BeginUpdate();
						foreach (var item in buffer)
						{
							FormConsole.Items.Add(item);
							if (FormConsole.Items.Count > MAX_LIST_ITEMS)
								FormConsole.Items.RemoveAt(0);
							FormConsole.ScrollToBottom();
						}
						buffer.Clear();
						FormConsole.EndUpdate();
					}
				}
				button1.Text = "Unpause Scrolling";
			}
			else
				button1.Text = "Pause Scrolling";
		}

		private void FormConsole_DrawItem(object sender, DrawItemEventArgs e)
		{
			int index = e.Index;
			// DrawItem can be raised with index -1, for example when the list is empty.
			if (index < 0)
				return;
			// Every entry added to the list is a ListItem, so this cast holds.
			ListItem item = (ListItem)FormConsole.Items[index];

			e.DrawBackground();
			using (var brush = new SolidBrush(item.Color))
				e.Graphics.DrawString(item.Text, e.Font, brush,
					FormConsole.GetItemRectangle(index).Location
				);
			e.DrawFocusRectangle();
		}

		#endregion Console
	}
}
