/*
 * Refuses every ad request: it supports no type, can never show, and its cache and show calls do
 * nothing, so it never raises cache or show-done events.
 */
using UnityEngine;

public class SfLibAdIntegrationEmpty : SfLibAdIntegration {

    public override string getName() { return string.Empty; }
    public override bool checkSupport(SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) { return false; }
	public override void cacheAd(string placement,SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {}
	public override void showAd(string placement,SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {}
    public override bool canShowAd(string placement,SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) { return false; }
	}
