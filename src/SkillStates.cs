/*
 * Builds a two-stage alternate special and a utility skill. RahkshiSpecialAltBase charges for a
 * time shortened by attack speed, then on the authority hands off to RahkshiSpecialAltFire,
 * copying its static scepter flag into the fire state's instance field. The fire state attaches a
 * laser effect to the model, fires hitscan bullets on an attack-speed timer for five seconds, then
 * returns to the main state. The animator's "SpecialOver" bool is cleared when charging starts and
 * set when firing ends. UtilitySkillModifier writes RahkshiUtility's static hpBuff on level-up,
 * and each entry into RahkshiUtility copies that value to RahkshiBehaviour.
 */
using EntityStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using RoR2.Skills;
using SkillsPlusPlus.Modifiers;

namespace Rahkshi
{
	internal class RahkshiSpecialAltBase : BaseSkillState
	{

		public float baseDuration = 1f;
		private float duration;
		private Animator animator;
		public static bool scepter;
		public override void OnEnter()
		{
			base.OnEnter();

			this.animator = base.GetModelAnimator();
			
			if (this.animator)
			{
				animator.SetBool("SpecialOver", false);
			}

			// Charge time shrinks with attack speed: baseDuration 1 at attack speed 2 gives 0.5 s,
			// and the animation is given 0.4 s so it ends just before the handoff.
			this.duration = this.baseDuration / this.attackSpeedStat;
			Util.PlayAttackSpeedSound("Play_Rahkshi_Eradicate_Charge", base.gameObject, this.attackSpeedStat);
			base.PlayAnimation("Gesture, Override", "SpecialAlt", "Special", duration - 0.1f);
		}

		public override void FixedUpdate()
		{
			base.FixedUpdate();

			if (base.fixedAge >= this.duration && base.isAuthority)
			{
				RahkshiSpecialAltFire nextState = new RahkshiSpecialAltFire();
				// The static flag is read once here and stored per instance, so damageType keeps
				// this value for the whole firing phase.
				nextState.scepter = scepter;
				this.outer.SetNextState(nextState);
			}
		}

		public override void OnExit()
		{
			base.OnExit();
		}

		public override InterruptPriority GetMinimumInterruptPriority()
		{
			return InterruptPriority.PrioritySkill;
		}
	}

	internal partial class RahkshiSpecialAltFire : BaseSkillState
	{
		/// <summary>
		/// Scepter shots deal NonLethal damage and normal shots BleedOnHit; every bullet from
		/// Attack uses this.
		/// </summary>
		public DamageType damageType
		{
			get
			{
				if (scepter)
				{
					return DamageType.NonLethal;
				}
				else
				{
					return DamageType.BleedOnHit;
				}
			}
		}

		public bool scepter;

                /// <summary>
                /// Fixed at five seconds and not scaled by attack speed, unlike the shot interval.
                /// </summary>
                private float duration = 5f;

                private float fireTimer;
                public GameObject hitEffectPrefab = Resources.Load<GameObject>("prefabs/effects/impacteffects/backstabspark");

		private uint fireLoopId;

		private Vector3 direction;

		private GameObject laserEffect;
		private LineRenderer laserLineComponent;
		private Vector3 aimDirection;
		private Vector3 laserDirection;
		private Transform laserPoint;

		private Animator animator;

		public static float fireFrequency = 1f;

		public override void OnEnter()
		{
			base.OnEnter();
			fireLoopId = AkSoundEngine.PostEvent(Sounds.Play_Rahkshi_Eradicate_Fire_Loop, base.characterBody.gameObject);
			// Captured once, so the body keeps facing the direction aimed at entry, while each
			// shot in Attack still takes a fresh aim ray.
			this.direction = base.GetAimRay().direction;

			Transform modelTransform = base.GetModelTransform();
			if (modelTransform)
			{
				ChildLocator childLocator = modelTransform.GetComponent<ChildLocator>();
				if (childLocator)
				{
					Transform laserChild = childLocator.FindChild("Laser");
					if (laserChild)
					{
						// The laser is only created when the model, its ChildLocator and a "Laser"
						// child all exist; otherwise laserEffect stays null and OnExit skips
						// destroying it.
						laserEffect = UnityEngine.Object.Instantiate<GameObject>(Prefabs.specialAltLaserEffect, laserChild.position, laserChild.rotation);
						laserEffect.transform.parent = laserChild;
						laserLineComponent = laserEffect.GetComponent<LineRenderer>();
						laserPoint = laserEffect.transform.Find("End");
					}
				}
			}

		}

		private void Attack()
		{
			// Only the authority fires. Each shot deals three times damageStat, and crit is rolled
			// separately per shot.
			if (base.isAuthority)
			{
				Ray aimRay = base.GetAimRay();
				BulletAttack bulletAttack = new BulletAttack
				{
					falloffModel = BulletAttack.FalloffModel.DefaultBullet,
					stopperMask = LayerIndex.world.mask,
					owner = base.gameObject,
					weapon = base.gameObject,
					origin = aimRay.origin,
					aimVector = aimRay.direction,
					minSpread = 0f,
					maxSpread = 0f,
					bulletCount = 1,
					damage = this.damageStat * 3f,
					force = 40f,
					tracerEffectPrefab = null,
					muzzleName = "Laser",
					hitEffectPrefab = this.hitEffectPrefab,
					isCrit = Util.CheckRoll(this.critStat, base.characterBody.master),
					radius = 1f,
					smartCollision = true,
					damageType = this.damageType
				};
				bulletAttack.Fire();
			}
		}

                public override void Update()
                {
                   base.Update();
                }

                public override void FixedUpdate()
                {
                        base.FixedUpdate();

			UpdatePointer();

			if (base.characterMotor && base.characterDirection)
			{
				base.characterDirection.moveVector = this.direction;
			}
			this.fireTimer += Time.fixedDeltaTime;
			float fireRate = fireFrequency * this.characterBody.attackSpeed;
			// With fireFrequency 1, attack speed 1 gives a 0.15 s interval and attack speed 2
			// gives 0.075 s. The timer is reset to zero rather than reduced, so leftover time is
			// dropped and at most one shot fires per fixed step.
			float fireInterval = 0.15f / fireRate;
			if (this.fireTimer > fireInterval)
			{
				this.Attack();
				this.fireTimer = 0f;
			}
			if (fixedAge >= duration && isAuthority)
			{
				this.outer.SetNextStateToMain();
			}
		}



		public override void OnExit()
		{
			base.OnExit();
			// The animator is fetched here because this state never fetches it on entry.
			animator = base.GetModelAnimator();
			if (animator)
			{
				animator.SetBool("SpecialOver", true);
			}
			if (laserEffect)
			{
				EntityState.Destroy(laserEffect);
			}
			// Stops the loop sound started in OnEnter, using the ID returned by PostEvent.
			AkSoundEngine.StopPlayingID(fireLoopId);
		}

                
	}

	[SkillLevelModifier("RAHKSHI_UTIL", typeof(RahkshiUtility))]
	class UtilitySkillModifier : SimpleSkillModifier<RahkshiUtility>
	{
		public override void OnSkillLeveledUp(int level, CharacterBody characterBody, SkillDef skillDef)
		{
			base.OnSkillLeveledUp(level, characterBody, skillDef);

			// Levels above 25 give the same hpBuff as level 25. The result goes into a static
			// field, so it applies to every RahkshiUtility use.
			int effectiveStacks = System.Math.Min(25, level);
			RahkshiUtility.hpBuff = MultScaling(0.01f, 1f, effectiveStacks);
		}
	}

	internal class RahkshiUtility : BaseSkillState
	{
		public static float hpBuff;
		public float duration = 0.15f;

		public override void OnEnter()
		{
			base.OnEnter();

			AkSoundEngine.PostEvent(Sounds.Play_Rahkshi_Reinvigorate, base.characterBody.gameObject);
			RahkshiBehaviour rb = gameObject.GetComponent<RahkshiBehaviour>();

			if (rb)
			{
				// The current static hpBuff is pushed on every activation, so a level-up takes
				// effect at the next use.
				rb.hpBuff = hpBuff;
			}

			// The 2.5 s buff and the delayed shield regen are applied only on the server.
			if (NetworkServer.active)
			{
				base.characterBody.AddTimedBuffAuthority(Prefabs.utilityBuff.buffIndex, 2.5f);

				// Shield regen restarts half a second of game time later, on the game's own loop.
				base.healthComponent.Invoke(nameof(HealthComponent.ForceShieldRegen), 0.5f);
			}

			base.GetModelAnimator().SetTrigger("Spines");
			EffectManager.SimpleMuzzleFlash(Prefabs.healEffect, gameObject, "CenterMuzzle", false);
		}

		public override void FixedUpdate()
		{
			base.FixedUpdate();

			// Hands back to the main state after 0.15 s, but only on the authority.
			if (base.fixedAge >= duration && base.isAuthority)
			{
				this.outer.SetNextStateToMain();
			}
		}

		public override void OnExit()
		{
            
			base.OnExit();
		}
		
		public override InterruptPriority GetMinimumInterruptPriority()
		{
			return InterruptPriority.PrioritySkill;
		}
	}
}
