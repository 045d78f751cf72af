/*
 * Plays the screech sound once, on the first physics tick where the time counted since the
 * component began ticking reaches delay, which defaults to one second.
 */
using UnityEngine;

namespace Rahkshi
{
    class DelayedDisplaySound : MonoBehaviour
    {
        private float stopwatch = 0;
        internal float delay = 1;
        bool play = true;

        private void FixedUpdate()
        {
            stopwatch += Time.fixedDeltaTime;
            if (stopwatch >= delay && play)
            {
                play = false;
                RoR2.Util.PlaySound("Play_Rahkshi_Screech", base.gameObject);
            }
        }
    }
}
