namespace GoogleMobileAds.Api { public class AdRequest{} public class AdFailedToLoadEventArgs : System.EventArgs{} public class CustomNativeEventArgs : System.EventArgs{} }
namespace UnityEngine { public class Placeholder{} }
