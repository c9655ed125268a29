/*
 * Checks that DNAppInfestor hangs a window proxy on forms already shown and, once InfestProcess
 * has run, on forms shown later, until DisInfest stops it.
 */
using System.Windows.Forms;
using Xunit;

namespace dotNETSpy.Tests
{
	public class InfestorTests
	{
		[Fact]
		public void InfestExistingWindowsHangsAProxyOnEachForm()
		{
			using (Form first = new Form(), second = new Form { Name = "Second" })
			{
				Spy.Show(first);
				Spy.Show(second);
				// InfestExistingWindows gives 1 here with two forms shown, so its result is not a
				// count of forms.
				Assert.Equal(1, new DNAppInfestor().InfestExistingWindows());
				Assert.NotNull(Spy.Proxy(first));
				Assert.Equal("Second", Spy.Proxy(second).GetContextFormName());
			}
		}

		[Fact]
		public void TheMonitorInfestsFormsShownUntilDisInfest()
		{
			IAppInfestor infestor = new DNAppInfestor();
			Assert.Equal(1, infestor.InfestExistingWindows());
			Assert.Equal(1, infestor.InfestProcess());
			using (Form later = new Form())
			{
				Spy.Show(later);
				Assert.NotNull(Spy.WaitForProxy(later));
			}
			Assert.Equal(1, infestor.DisInfest());
			// A second DisInfest gives 0, and from then on a newly shown form gets no proxy even
			// after WaitForProxy's full wait.
			Assert.Equal(0, infestor.DisInfest());
			using (Form after = new Form())
			{
				Spy.Show(after);
				Assert.Null(Spy.WaitForProxy(after));
			}
		}
	}
}
