// Stand-in for the Vungle ad SDK. No ad network is here: no advert is available unless a test's
// own call sets advertAvailable.
public static class Vungle
{
	public static bool advertAvailable;

	public static bool isAdvertAvailable () => advertAvailable;
}
