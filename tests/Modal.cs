using System.Linq;
using System.Windows.Forms;

namespace Norritia.Tests
{
	/// <summary>
	/// The unlicensed reminders open a modal About form now and then; a test runs its call through
	/// here so that a timer closes any form that opens meanwhile.
	/// </summary>
	internal static class Modal
	{
		internal static void CloseFormsDuring(System.Action action)
		{
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += (s, e) =>
			{
				foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
					form.Close();
			};
			timer.Start();
			try
			{
				action();
			}
			finally
			{
				timer.Stop();
				timer.Dispose();
			}
		}
	}
}
