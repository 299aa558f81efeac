/*
 * Shows a random localized loading tip every five seconds. Initialize stores the label, fills the
 * tip keys and starts TipsShow. Each TipsShow pass waits until Lang.localeDictionary exists, shows
 * one tip, then starts a fresh TipsShow coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadGameTipsController : MonoBehaviour
{
    private List<string> tips;
    private string lastTip;
    private UILabel tipsLabel;
    private float time = 5f;

	public void Initialize (UILabel label)
    {
        tipsLabel = label;

        FillTipsTexts();
        StartCoroutine(TipsShow());
	}

    private void FillTipsTexts()
    {
        // Entries are keys that are looked up in Lang.localeDictionary rather than shown directly.
        tips = new List<string>() { "flash:1507730807234", "flash:1507730881802", "flash:1507730913268", "flash:1507730964874", "flash:1507731000089", "flash:1507731045177", "flash:1507731072578", "flash:1507731097283", "flash:1507731121682", "flash:1507731172890", "flash:1493117129838", "flash:1493117578981", "flash:1493117608621", "flash:1493117641164" };
    }

	public  IEnumerator TipsShow() {
        int random = UnityEngine.Random.Range(0, tips.Count);
        var curTips = tips[random];
        // A repeat of lastTip starts a new pass immediately so that another tip can be drawn.
        if (curTips == lastTip) {
            StartCoroutine(TipsShow());
            yield break;
        }
		while (Lang.localeDictionary == null) {
			yield return null;
		}
		NGUITools.SetActive(tipsLabel.gameObject, true);
        tipsLabel.text = Lang.localeDictionary[curTips];
        yield return new WaitForSeconds(time);
        // The next tip is chained as a new coroutine instead of a loop, so the tips keep cycling
        // for as long as this object runs coroutines.
        StartCoroutine(TipsShow());
    }

}
