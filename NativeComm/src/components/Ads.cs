/*
 * Wraps native ads. Showing and hiding ads and loading interstitials are sent as one-way commands
 * with request id 0. Native replies update whether an interstitial is ready and report the show
 * result to an optional callback.
 */
using System;

namespace NativeComm.components
{
	public class Ads : BaseComp
	{
		// commands
		private const int SHOW_ADS = 1;
		private const int HIDE_ADS = 2;

		private const int LOAD_INTERSTITIAL = 3;
		private const int SHOW_INTERSTITIAL = 4;
		

		// receivers
		private const int R_INT_AD_STATUS = 1;
		private const int R_INT_AD_SHOW_STATUS = 2;
		

		private bool intAdLoaded;

		private Action<bool> showCB;

		public Ads(int commId, NComm nComm) : base(commId, nComm)
		{
			
		}

	    public void setIntAdShowCB(Action<bool> showCB)
	    {
	        this.showCB = showCB;
	    }

		public bool hasIntAd()
		{
            return intAdLoaded;
		}

		public void showAds()
		{
			send(SHOW_ADS, 0);
		}

		public void hideAds()
		{
			send(HIDE_ADS, 0);
		}

		public void loadInterstitial()
		{
			send(LOAD_INTERSTITIAL, 0);
		}

		public bool showInterstitial()
		{
            if (intAdLoaded)
			{
			    // The ready flag is cleared before showing, so a second call returns false until
			    // native code reports a new load.
			    intAdLoaded = false;
				send(SHOW_INTERSTITIAL, 0);
                return true;
			}

		    return false;
		}

		public override void handleCommand(int command, int reqId,
			int arg1, int arg2, System.Collections.Generic.Dictionary<string, object> data)
		{
			switch(command)
			{
				case R_INT_AD_STATUS:
					// Any arg1 other than OK counts as not loaded.
					onIntAdStatusChanged(arg1 == OK);
					break;
				case R_INT_AD_SHOW_STATUS:
					onIntAdShowStatus(arg1 == OK);
					break;
			}	
		}

		private void onIntAdStatusChanged(bool status)
		{
			intAdLoaded = status;
		}

		private void onIntAdShowStatus(bool status)
		{
			if (showCB != null)
				showCB(status);
		}
	}
}
