// Stand-in for the waveform library's account service: no remote service is reached; accounts are
// registered and signed in to on this machine, for as long as the program runs.
using System.Collections.Generic;

namespace Velbebex.GarraRio.WaveformLibrary
{
    public class StandInWaveformLibrary
    {
        private readonly Dictionary<string, string> accounts = new Dictionary<string, string>();

        /// <summary>
        /// The user signed in, or null.
        /// </summary>
        public string SignedInUser { get; private set; }

        /// <summary>
        /// Registers an account; a name already registered is refused.
        /// </summary>
        public bool Register(string user, string password)
        {
            if (accounts.ContainsKey(user))
                return false;
            accounts[user] = password;
            return true;
        }

        public bool SignIn(string user, string password)
        {
            if (!accounts.TryGetValue(user, out var held) || held != password)
                return false;
            SignedInUser = user;
            return true;
        }

        public void SignOut()
        {
            SignedInUser = null;
        }
    }
}
