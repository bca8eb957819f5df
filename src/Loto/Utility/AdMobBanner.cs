namespace Loto.Utility
{
    /// <summary>
    /// The banner ad. The Google Mobile Ads stand-in has no banner, so this keeps the banner's state and logs it.
    /// </summary>
    public class AdMobBanner
    {
        private enum State { None, Shown, Hidden }

        private static AdMobBanner instance;

        private State state = State.None;

        public static AdMobBanner Instance
        {
            get { return instance ?? (instance = new AdMobBanner()); }
        }

        public void ShowBanner()
        {
            setState(State.Shown);
        }

        public void HideBanner()
        {
            if (state == State.Shown)
                setState(State.Hidden);
        }

        public void DestroyBanner()
        {
            setState(State.None);
        }

        private void setState(State newState)
        {
            if (state != newState)
                Debug.LogFormat("AdMob banner: {0}", newState == State.None ? "destroyed" : newState.ToString().ToLowerInvariant());
            state = newState;
        }
    }
}
