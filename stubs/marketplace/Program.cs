// Stand-in for the phone's app store client (Windows Marketplace for Mobile),
// \Windows\WMMarketplaceFullClient.exe, which the game starts to show its own listing.
using System;

namespace WMMarketplaceFullClient
{
	/// <summary>
	/// Prints the listing it was asked to open and answers that the game has not been bought:
	/// there is no store here to buy it from.
	/// </summary>
	static class Program
	{
		static int Main(string[] args)
		{
			Console.WriteLine("Marketplace: opening listing " + string.Join(" ", args));
			Console.WriteLine("Marketplace: not purchased");
			return 0;
		}
	}
}
