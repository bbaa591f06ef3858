using System.Linq;
using System.Resources;
using System.Windows.Forms;

// The modal forms are found through Application.OpenForms, which every thread shares, and
// Windows Forms under Mono does not bear two threads driving controls, so the tests run one at
// a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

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

		/// <summary>
		/// Where the About form's texts are hidden (parts 005 and 006), the call that opens it
		/// ends with MissingManifestResourceException before laying out; the call is made again.
		/// One call in seven opening it, a single retry would still fail one call in 49, so a
		/// few are allowed. A refusal that ends the same way elsewhere is not retried.
		/// </summary>
		internal static void RetryWhenTheReminderEndsIt(System.Action layout)
		{
			for (int attempt = 1; ; attempt++)
			{
				try
				{
					CloseFormsDuring(layout);
					return;
				}
				catch (MissingManifestResourceException e) when (attempt < 4 && e.StackTrace.Contains("AboutForm"))
				{
					// The form opens when the clock's ticks are a multiple of seven: the next
					// call waits for the clock to move on.
					System.Threading.Thread.Sleep(10);
				}
			}
		}
	}
}
