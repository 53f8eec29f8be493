using System;
using System.IO;
using Xunit;

// What the game writes to standard error (logs, [audio], [page], [track], [portal]) while a test runs.
sealed class TestLog : IDisposable
{
	readonly TextWriter old = Console.Error;
	readonly StringWriter log = new StringWriter();

	public TestLog() { Console.SetError(log); }

	public string Text { get { return log.ToString(); } }

	// The log so far, after checking that nothing failed in it.
	public string Clean()
	{
		Assert.DoesNotContain("[exception]", Text);
		Assert.DoesNotContain("[error]", Text);
		return Text;
	}

	public void Dispose() { Console.SetError(old); }
}

static class ScreenText
{
	// The screen line that starts with "NAME:" (a page, popup or nav bar), or null.
	public static string Line(string screen, string name)
	{
		foreach (string line in screen.Split('\n'))
			if (line.StartsWith(name + ":"))
				return line;
		return null;
	}
}

// Boots `startup` through the start's scenes, as `dotnet run --project start` does.
public class BootTests
{
	[Fact]
	public void BootShowsPresentationPageInEnglishWithMusic()
	{
		using (TestLog log = new TestLog())
		{
			string screen = TestHost.Boot();

			Assert.StartsWith("== level startup | page PresentationPage | popups -", screen);
			Assert.Equal("PresentationPage: [ButtonPlay] Play, [ButtonMoregames] More games, [ButtonNorronor]", ScreenText.Line(screen, "PresentationPage"));
			Assert.NotNull(ScreenText.Line(screen, "NavBarStartPage"));
			Assert.Null(ScreenText.Line(screen, "LanguageSelector"));
			Assert.DoesNotContain("{", screen);
			Assert.Contains("[audio] play interface", log.Clean());
		}
	}

	[Fact]
	public void ItalianAddressTranslatesPresentationPageAndKeepsSelector()
	{
		using (TestLog log = new TestLog())
		{
			string screen = TestHost.Boot("http://host/game?mc_lang=it");

			Assert.Equal("PresentationPage: [ButtonPlay] Gioca, [ButtonMoregames] Altri giochi, [ButtonNorronor]", ScreenText.Line(screen, "PresentationPage"));
			Assert.Equal("LanguageSelector: [FlagButton] flag en", ScreenText.Line(screen, "LanguageSelector"));
			Assert.DoesNotContain("{", screen);
			log.Clean();
		}
	}
}
