/*
 * Static helpers for setup. They clamp floats, prepare effect prefabs with required components and
 * optional particle tinting before registering them through R2API, and add or remove stun handling
 * on a body. They also create materials by cloning the Commando body's first renderer material,
 * and look up loaded materials by name.
 */
using EntityStates;
using RoR2;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace Rahkshi
{
	class Utils
	{
		public static float Clamp(float value, float min, float max)
		{
			// Clamp(5, 0, 3) returns 3 and Clamp(-1, 0, 3) returns 0. The min check comes first,
			// so if min exceeds max, any value below min returns min.
			return (value < min) ? min : ((value > max) ? max : value);
		}

		/// <summary>
		/// Reuses components already on the prefab. An existing DestroyOnTimer gets its duration
		/// overwritten, but an existing VFXAttributes keeps its own priority; only a newly added
		/// one is set to Always.
		/// </summary>
		internal static void RegisterEffect(GameObject effect, float duration, bool destroyOmni = true, string soundName = "", bool recolor = false, float ColorR = 1, float ColorG = 1, float ColorB = 1, float ColorA = 1, bool disableVertex = false)
		{
			EffectComponent effectComponent = effect.GetComponent<EffectComponent>();
			DestroyOnTimer destroyOnTimer = effect.GetComponent<DestroyOnTimer>();
			if (!effectComponent)
			{
				effectComponent = effect.AddComponent<EffectComponent>();
			}
			if (destroyOnTimer)
			{
				destroyOnTimer.duration = duration;
			}
			else
			{
				DestroyOnTimer timer = effect.AddComponent<DestroyOnTimer>();
				timer.duration = duration;
			}
			if (!effect.GetComponent<NetworkIdentity>())
			{
				effect.AddComponent<NetworkIdentity>();
			}
			if (!effect.GetComponent<VFXAttributes>())
            {
				VFXAttributes vfxAttributes = effect.AddComponent<VFXAttributes>();
				vfxAttributes.vfxPriority = VFXAttributes.VFXPriority.Always;
			}
			effectComponent.applyScale = false;
			effectComponent.effectIndex = EffectIndex.Invalid;
			effectComponent.parentToReferencedTransform = true;
			effectComponent.positionAtReferencedTransform = true;
			effectComponent.soundName = soundName;
			// Tinting covers every particle renderer, including inactive children. Reading
			// Renderer.material gives each renderer its own material copy before _TintColor is
			// set.
			if (recolor)
			{
				if (effect.GetComponent<OmniEffect>() && destroyOmni)
				{
					// DestroyImmediate removes the OmniEffect now rather than at frame end, before
					// the prefab is registered.
					UnityEngine.Object.DestroyImmediate(effect.GetComponent<OmniEffect>());
				}
				ParticleSystemRenderer[] renderers = effect.GetComponentsInChildren<ParticleSystemRenderer>(true);
				for (int i = 0; i < renderers.Length; i++)
				{
					if (renderers[i] != null)
					{
						if (renderers[i].material)
						{
							renderers[i].material.SetColor("_TintColor", new Color(ColorR, ColorG, ColorB, ColorA));
							if (disableVertex) renderers[i].material.DisableKeyword("VERTEXCOLOR");
						}
					}
				}
			}
			R2API.ContentAddition.AddEffect(effect);
		}

		/// <summary>
		/// Expects a NetworkStateMachine on the target. The new "Idle" machine is appended by
		/// rebuilding the array, since arrays cannot grow in place.
		/// </summary>
		public static void SetupStunComponent(GameObject targetObj)
		{
			EntityStateMachine stunMachine = targetObj.AddComponent<EntityStateMachine>();
			stunMachine.customName = "Idle";
			stunMachine.initialStateType = new SerializableEntityStateType(typeof(Idle));
			stunMachine.mainStateType = new SerializableEntityStateType(typeof(Idle));
			NetworkStateMachine networkStateMachine = targetObj.GetComponent<NetworkStateMachine>();
			List<EntityStateMachine> list = networkStateMachine.stateMachines.ToList<EntityStateMachine>();
			list.Add(stunMachine);
			networkStateMachine.stateMachines = list.ToArray();

			SetStateOnHurt stun = targetObj.AddComponent<SetStateOnHurt>();
			// Targets whichever EntityStateMachine GetComponent returns first, and lists only the
			// newly added machine as the idle machine.
			stun.targetStateMachine = targetObj.GetComponent<EntityStateMachine>();
			stun.idleStateMachine = new EntityStateMachine[] { stunMachine };
			stun.hurtState = new SerializableEntityStateType(typeof(HurtState));
			stun.canBeStunned = true;
			stun.SetStun(2);
		}

		/// <summary>
		/// Only the SetStateOnHurt is removed; the state machine added by SetupStunComponent stays.
		/// </summary>
		public static void RemoveStunComponent(GameObject targetObj)
		{
			SetStateOnHurt stun = targetObj.GetComponent<SetStateOnHurt>();

			if (stun)
			{
				UnityEngine.Object.Destroy(stun);
			}
		}

		public static Material InstantiateMaterial(Color color, Texture tex, Color emColor, float emPower, Texture emTex, float normStr, Texture normTex = null)
		{
			// Clones the Commando body's first base renderer material, so the caller gets its
			// shader with new colors, textures and strengths. A null normTex clears the normal
			// texture.
			Material material = UnityEngine.Object.Instantiate<Material>(RoR2.LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<CharacterModel>().baseRendererInfos[0].defaultMaterial);
			if (material)
			{
				material.SetColor("_Color", color);
				material.SetTexture("_MainTex", tex);
				material.SetColor("_EmColor", emColor);
				material.SetFloat("_EmPower", emPower);
				material.SetTexture("_EmTex", emTex);
				material.SetFloat("_NormalStrength", normStr);
				material.SetTexture("_NormalTex", normTex);
				return material;
			}
			return material;
		}

                public static Material FindMaterial(string name)
                {
                        // Scans every loaded material, including assets not in a scene. It skips
                        // any with hideFlags set and returns the first exact name match, or null
                        // when none match.
                        var materials = Resources.FindObjectsOfTypeAll<Material>();
                        foreach(var t in materials)
                        {
                                if(t.hideFlags == HideFlags.None)
                                {
                                        if(t.name == name)
                                        {
                                                return t;
                                        }
                                }
                        }
                        return null;
                }
        }
}
