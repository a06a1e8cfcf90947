using System.Linq;
using UnityEngine;
using Xunit;

public class SparrowTests
{
	[Fact]
	public void Boot_MakesTheUserAndStartsCoinsTracksTheStartAndOpensTheMenu()
	{
		Sparrow sparrow = World.Boot();

		Assert.Equal("menju", Application.loadedLevelName);
		Assert.NotEqual("", PlayerPrefs.GetString("sf.uid"));
		Assert.NotEqual("", PlayerPrefs.GetString("sf.installdate"));
		Assert.Equal(500, sparrow.VcGetAmount());
		Assert.Equal("dev-flurry-app", PlayerPrefs.GetString("sf-flurry-appid"));
		Assert.Equal(new[] { "sf-first-start", "sf-start" }, FlurryAndroid.events.Select(e => e.name).Take(2));
		Assert.NotNull(SfLibAdPlacementManager.getAdIntegrationProvider("vungle"));
		Assert.NotNull(SfLibAdPlacementManager.getAdPlacement("interstitial"));
		Assert.True(sparrow.IsBillerReady());
	}
}
