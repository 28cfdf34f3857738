/*
 * Checks that starting the game applies the saved language to the text tables, that
 * LabelLocalization fills its labels from keys when its screen becomes active, and that a sheet in
 * the DLC folder takes the place of the bundled texts. Getting PlayerService is what runs the
 * start in these tests, so the sheet and the language preference have to be in place before that
 * call.
 */
using System.IO;
using EvbeDor;
using UnityEngine;
using Xunit;

public class LocalizationTests : ServiceTest
{
	[Fact]
	public void TheStartAppliesTheLanguageAndScreensShowItsTextsAndTips()
	{
		Service.Get<PlayerService>();
		// The fields are set while the screen is inactive, because activating it is what fills the
		// labels.
		GameObject screen = Inactive("Screen");
		LabelLocalization localization = screen.AddComponent<LabelLocalization>();
		UILabel[] labels = { Add<UILabel>(screen, "A"), Add<UILabel>(screen, "B") };
		// m_label and m_enums are parallel arrays: label i gets the text of key i.
		Set(localization, "m_label", labels);
		Set(localization, "m_enums", new[] { "HUD_SHOP", "BUTTON_DETAIL" });
		screen.SetActive(true);

		Assert.Equal(TextLanguage.ENGLISH, Text.Language);
		Assert.Equal("Shop", labels[0].text);
		Assert.Equal("Details", labels[1].text);
		// The bundled table has ten keys that start with LOADING_TIP_.
		Assert.Equal(10, Text.SizeByKey("LOADING_TIP_"));
		Assert.Equal("Energy refills over time. Prisms refill it at once from the shop.", Text.Get("LOADING_TIP_09"));
	}

	[Fact]
	public void ADownloadedSheetReplacesTheBundledOneAndSwitchesLanguages()
	{
		// As TextDownloader leaves it in the DLC folder: the key, then one column per language.
		Directory.CreateDirectory(LocalPath.DLCPath);
		// Columns are split by '^'. HUD_SHOP appears twice and the English lookup below gives the
		// first row's "Shop". There are three tip rows, with no 03, and SizeByKey reports 2.
		File.WriteAllText(LocalPath.DLCPath + "localized.csv",
			"KEY^EN^JA\nHUD_SHOP^Shop^ショップ\nHUD_SHOP^Store^ストア\nLOADING_TIP_01^One^一\nLOADING_TIP_02^Two^二\nLOADING_TIP_04^Four^四\n");
		// The preference is saved before the start, which reads it.
		PlayerPrefs.SetInt("Language", (int)TextLanguage.JAPANESE);
		Service.Get<PlayerService>();

		Assert.Equal("JA", Text.LanguageISOFormat);
		Assert.Equal("ショップ", Text.Get("HUD_SHOP"));
		Assert.Equal(2, Text.SizeByKey("LOADING_TIP_"));
		// A key that is not in the downloaded sheet comes back as the key itself, since the
		// bundled table was replaced.
		Assert.Equal("HUD_TEAM", Text.Get("HUD_TEAM"));

		Text.ChangeLanguage(TextLanguage.ENGLISH);
		Assert.Equal("Shop", Text.Get("HUD_SHOP"));
		// The sheet has no Russian column: Language reports Russian, while HUD_SHOP still gives
		// the English text.
		Text.ChangeLanguage(TextLanguage.RUSSIAN);
		Assert.Equal(TextLanguage.RUSSIAN, Text.Language);
		Assert.Equal("Shop", Text.Get("HUD_SHOP"));
		Assert.Equal(TextLanguage.JAPANESE, Text.getTextLanguageFromISOCode("ja"));
		// An unknown ISO code maps to English.
		Assert.Equal(TextLanguage.ENGLISH, Text.getTextLanguageFromISOCode("xx"));
	}
}
