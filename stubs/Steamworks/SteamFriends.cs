// Stand-in for Steamworks.NET's SteamFriends (no Steam here): the persona name is the machine's user name.
using System;

namespace Steamworks
{
    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            return Environment.UserName;
        }
    }
}
