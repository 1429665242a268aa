// Stand-in for the AdMob plug-in (ad service): a banner that is shown when the component starts
// and hidden for good once the player has bought "no ads". No ad is fetched.
using UnityEngine;

namespace Assets.Scripts.Helper
{
	public class AdMobBanner : MonoBehaviour
	{
		bool adsDisabled;

		/// <summary>True while the banner is on screen.</summary>
		public bool Visible { get; private set; }

		void Start()
		{
			if (adsDisabled)
			{
				return;
			}
			Visible = true;
			Debug.Log("AdMob: banner shown");
		}

		/// <summary>Hides the banner and keeps it hidden.</summary>
		public void DisableAds()
		{
			adsDisabled = true;
			Visible = false;
			Debug.Log("AdMob: ads disabled");
		}
	}
}
