/*
 * Declares a PinnedGrenade subclass whose Start and Update methods have empty bodies.
 */
using FistVR;

namespace ThreatGrenade { 
 public class ThreatGrenade : PinnedGrenade
    {
        void Start()
        {

        }


        void Update()
        {
        }
    }
}
