/*
 * Adds up physics-step time on its object and, after 2.1 seconds, destroys the object's
 * SetStateOnHurt component and then itself.
 */
using System;
using RoR2;
using UnityEngine;

namespace Rahkshi
{
    class StunComponentRemover : MonoBehaviour
    {
        //destroy the stun component to allow multiple hits on the stun
        private void FixedUpdate()
        {
            stopwatch += Time.fixedDeltaTime;
            if (stopwatch >= 2.1f)
            {
                SetStateOnHurt stun = base.gameObject.GetComponent<SetStateOnHurt>();
                // Without a SetStateOnHurt, nothing is destroyed and the check repeats each step
                // until one appears.
                if (stun)
                {
                    UnityEngine.Object.Destroy(stun);
                    UnityEngine.Object.Destroy(this);
                }
            }
        }

        private float stopwatch;
    }
}
