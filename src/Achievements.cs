/*
 * Registers four Rahkshi unlockables and defines the achievement classes that grant them. Each
 * unlockable gets English name and description tokens plus a cachedName, and that cachedName has
 * to equal the second argument of the matching RegisterAchievement attribute, or the achievement
 * and unlockable will not pair up. The mastery skin relies wholly on its base class. The grand
 * mastery skin listens for client game-over events only while its body requirement is met. The two
 * skill challenges switch on server tracking, which runs their nested BaseServerAchievement
 * classes to watch damage and deaths.
 */
using R2API;
using RoR2;
using RoR2.Achievements;
using System;
using UnityEngine;

namespace Rahkshi
{
    internal class Achievements
    {
        /// <summary>
        /// Filled by RegisterUnlockables and null before it runs; other code can read these to gate
        /// skins and skills.
        /// </summary>
        internal static UnlockableDef rahkshiSkin01Def;
        internal static UnlockableDef rahkshiSkin02Def;
        internal static UnlockableDef rahkshiSpecAltDef;
        internal static UnlockableDef rahkshiM2AltDef;

        /// <summary>
        /// All four unlockables load the "portrait" sprite from Assets.MainAssetBundle, so
        /// Assets.PopulateAssets must run first or this call throws on a null bundle.
        /// </summary>
        public static void RegisterUnlockables()
        {
            rahkshiSkin01Def = NewUnlockable<Skin01Challenge>("SKIN01UNLOCKABLE", Assets.MainAssetBundle.LoadAsset<Sprite>("portrait"), "Rahkshi: Mastery", "As Rahkshi, beat the game or obliterate on Monsoon.");
            rahkshiSkin02Def = NewUnlockable<Skin02Challenge>("SKIN02UNLOCKABLE", Assets.MainAssetBundle.LoadAsset<Sprite>("portrait"), "Rahkshi: Grand Mastery", "As Rahkshi, beat the game or obliterate on Eclipse.");
            rahkshiSpecAltDef = NewUnlockable<AltSpecChallenge>("ALTSPECUNLOCKABLE", Assets.MainAssetBundle.LoadAsset<Sprite>("portrait"), "Rahkshi: Particle Deconstruction", "As Rahkshi, take a full Stone Titan's beam and laugh in its face.");
            rahkshiM2AltDef = NewUnlockable<AltM2Challenge>("ALTM2UNLOCKABLE", Assets.MainAssetBundle.LoadAsset<Sprite>("portrait"), "Rahkshi: PULL!", "As Rahkshi, Kill a Flying Pest with a direct hit from Sunder.");
        }
        
        //Generic Unlockable
        private static UnlockableDef NewUnlockable<T>(string AchievementIdentifier, Sprite Icon, string Title, string Description) where T : BaseAchievement
        {
            // For AchievementIdentifier "SKIN01UNLOCKABLE", the tokens become
            // ACHIEVEMENT_RAHKSHI_SKIN01UNLOCKABLE_NAME and _DESCRIPTION, and the id becomes
            // ACHIEVEMENT_RAHKSHI_SKIN01UNLOCKABLE_UNLOCKABLE_ID.
            string prefix = "ACHIEVEMENT_RAHKSHI_"; 
            UnlockableDef unlockableDef = ScriptableObject.CreateInstance<UnlockableDef>();

            string langName = prefix + AchievementIdentifier + "_NAME";
            string langDesc = prefix + AchievementIdentifier + "_DESCRIPTION";
            LanguageAPI.Add(langName, Title);
            LanguageAPI.Add(langDesc, Description);
            // The lambda looks the tokens up each time it is called, so the text follows the
            // current language. One delegate serves as both the how-to-unlock and the unlocked
            // string.
            Func<string> howToUnlockString = () => Language.GetStringFormatted("UNLOCKED_FORMAT", new object[]
            {
                Language.GetString(langName),
                Language.GetString(langDesc)
            });
            // This id is the string the RegisterAchievement attributes below name as their
            // unlockable.
            unlockableDef.cachedName = prefix + AchievementIdentifier + "_UNLOCKABLE_ID";
            unlockableDef.getHowToUnlockString = howToUnlockString;
            unlockableDef.getUnlockedString = howToUnlockString;
            unlockableDef.achievementIcon = Icon;
            unlockableDef.sortScore = 200;
            unlockableDef.hidden = false;

            // Adds the def to the mod's content through R2API so the game's unlockable catalog can
            // find it by cachedName.
            ContentAddition.AddUnlockableDef(unlockableDef);
            
            return unlockableDef;
        }

        #region Skin Challenges
        //Mastery
        [RegisterAchievement("RAHKSHI_SKIN01UNLOCKABLE", "ACHIEVEMENT_RAHKSHI_SKIN01UNLOCKABLE_UNLOCKABLE_ID", null, null)]
        internal class Skin01Challenge : BasePerSurvivorClearGameMonsoonAchievement
        {
            /// <summary>
            /// The Monsoon clear detection comes from the base class; this override only says which
            /// survivor body must be in use.
            /// </summary>
            public override BodyIndex LookUpRequiredBodyIndex()
            {
                return BodyCatalog.FindBodyIndex("RahkshiBody");
            }
        }

        //Grand Mastery
        [RegisterAchievement("RAHKSHI_SKIN02UNLOCKABLE", "ACHIEVEMENT_RAHKSHI_SKIN02UNLOCKABLE_UNLOCKABLE_ID", null, null)]
        internal class Skin02Challenge : BaseAchievement
        {
            public override BodyIndex LookUpRequiredBodyIndex()
            {
                return BodyCatalog.FindBodyIndex("RahkshiBody");
            }
            //Difficulty Checker takes difficulty and checks if it's the desired value
            private bool EclipseCheck(DifficultyIndex difficulty)
            {
                // True for all eight Eclipse levels and false for any other difficulty, Monsoon
                // included.
                switch (difficulty)
                {
                    case DifficultyIndex.Eclipse1:
                    case DifficultyIndex.Eclipse2:
                    case DifficultyIndex.Eclipse3:
                    case DifficultyIndex.Eclipse4:
                    case DifficultyIndex.Eclipse5:
                    case DifficultyIndex.Eclipse6:
                    case DifficultyIndex.Eclipse7:
                    case DifficultyIndex.Eclipse8:
                        return true;
                }
                return false;
            }
            /// <summary>
            /// Called on game over. It grants only when the run was a win on an Eclipse difficulty
            /// and the body requirement still holds at that moment.
            /// </summary>
            public void ClearEclipse(Run run, RunReport runReport)
            {
                if (run is null)
                    return; //Null Check
                if (runReport == null)
                    return; //Null Check
                // A run report with no gameEnding cannot be judged as a win, so it is ignored.
                if (!runReport.gameEnding)
                    return; //Null Check

                if (runReport.gameEnding.isWin)
                {
                    // The difficulty comes from the report's rulebook, not from the live run.
                    DifficultyIndex diff = runReport.ruleBook.FindDifficulty();
                    if (EclipseCheck(diff))
                    {
                        if (base.meetsBodyRequirement)
                            base.Grant();
                    }
                }
            }
            public override void OnBodyRequirementMet()
            {
                base.OnBodyRequirementMet();
                // The subscription is attached only while the player is on Rahkshi, and the method
                // below removes it, so the two calls stay paired.
                Run.onClientGameOverGlobal += ClearEclipse;
            }
            public override void OnBodyRequirementBroken()
            {
                base.OnBodyRequirementBroken();
                Run.onClientGameOverGlobal -= ClearEclipse;
            }
        }
        #endregion

        #region Alt Skill Challenges
        //Alt Spec challenge
        [RegisterAchievement("RAHKSHI_ALTSPECUNLOCKABLE", "ACHIEVEMENT_RAHKSHI_ALTSPECUNLOCKABLE_UNLOCKABLE_ID", null, typeof(AltSpecChallenge.AltSpecChallengeServer))]
        internal class AltSpecChallenge : BaseAchievement
        {
            public override BodyIndex LookUpRequiredBodyIndex()
            {
                return BodyCatalog.FindBodyIndex("RahkshiBody");
            }
            /// <summary>
            /// Turning on server tracking makes the server install AltSpecChallengeServer, named in
            /// the attribute. Turning it off uninstalls it.
            /// </summary>
            public override void OnBodyRequirementMet()
            {
                base.OnBodyRequirementMet();
                base.SetServerTracked(true);
            }
            public override void OnBodyRequirementBroken()
            {
                // Tracking is stopped before the base teardown, the reverse of the order used in
                // OnBodyRequirementMet.
                base.SetServerTracked(false);
                base.OnBodyRequirementBroken();
            }

            private class AltSpecChallengeServer : BaseServerAchievement
            {
                /// <summary>
                /// Counts matching laser hits on the current body over this instance's lifetime. It
                /// is a float but only ever goes up by one.
                /// </summary>
                private float hits;
                public override void OnInstall()
                {
                    base.OnInstall();
                    On.RoR2.HealthComponent.TakeDamage += HealthComponent_TakeDamage;
                }

                public override void OnUninstall()
                {
                    base.OnUninstall();
                    On.RoR2.HealthComponent.TakeDamage -= HealthComponent_TakeDamage;
                }

                /// <summary>
                /// Picks out a laser tick by exact equality with the Titan laser's per-tick damage.
                /// For example, a coefficient of 2, attacker damage of 40 and fire frequency of 8
                /// make only hits of exactly 10 count. Any attacker whose hit equals its own value
                /// by that formula also matches.
                /// </summary>
                private bool TitanLaserCheck(DamageInfo damageInfo)
                {
                    bool count = false;
                    if(damageInfo != null)
                    {
                        if(damageInfo.attacker)
                        {
                            CharacterBody attackerBody = damageInfo.attacker.GetComponent<CharacterBody>();
                            if (attackerBody)
                            {
                                if (damageInfo.damage == EntityStates.TitanMonster.FireMegaLaser.damageCoefficient * attackerBody.damage / EntityStates.TitanMonster.FireMegaLaser.fireFrequency)
                                {
                                    count = true;
                                }
                            }
                        }
                    }
                    return count;
                }

                private void HealthComponent_TakeDamage(On.RoR2.HealthComponent.orig_TakeDamage orig, HealthComponent self, DamageInfo damageInfo)
                {
                    // The original TakeDamage runs first, so the hit is applied before it is
                    // counted.
                    orig(self, damageInfo);
                    if(self)
                    {
                        if (self.body && base.IsCurrentBody(self.body))
                        { 
                            if (TitanLaserCheck(damageInfo))
                                {
                                    hits++;
                                    // Once 23 matching hits have landed, Grant is called again on
                                    // every later matching hit.
                                    if (hits >= 23)
                                    {
                                        base.Grant();
                                    }
                                }
                        }
                    }
                }
            }
        }

        //Alt M2 Challenge
        [RegisterAchievement("RAHKSHI_ALTM2UNLOCKABLE", "ACHIEVEMENT_RAHKSHI_ALTM2UNLOCKABLE_UNLOCKABLE_ID", null, typeof(AltM2Challenge.AltM2ChallengeServer))]
        internal class AltM2Challenge : BaseAchievement
        {
            public override BodyIndex LookUpRequiredBodyIndex()
            {
                return BodyCatalog.FindBodyIndex("RahkshiBody");
            }
            public override void OnBodyRequirementMet()
            {
                base.OnBodyRequirementMet();
                base.SetServerTracked(true);
            }
            public override void OnBodyRequirementBroken()
            {
                base.SetServerTracked(false);
                base.OnBodyRequirementBroken();
            }

            private class AltM2ChallengeServer : BaseServerAchievement
            {
                private BodyIndex bodyIndex;
                public override void OnInstall()
                {
                    base.OnInstall();
                    // Resolved once at install, so a death is matched by comparing body indices.
                    this.bodyIndex = BodyCatalog.FindBodyIndex("FlyingVerminBody");
                    GlobalEventManager.onCharacterDeathGlobal += this.OnCharacterDeath;
                }

                public override void OnUninstall()
                {
                    GlobalEventManager.onCharacterDeathGlobal -= this.OnCharacterDeath;
                    base.OnUninstall();
                }

                private void OnCharacterDeath(DamageReport damageReport)
                {
                    // The victim must be a FlyingVerminBody and the attacker the tracked player.
                    // The damage must also carry the Prefabs.specExplosionDMG modded damage type.
                    if ((damageReport.victimBody && damageReport.victimBody.bodyIndex == this.bodyIndex) && base.IsCurrentBody(damageReport.damageInfo.attacker) && (DamageAPI.HasModdedDamageType(damageReport.damageInfo, Prefabs.specExplosionDMG)))
                    {
                        // It also requires that the victim has the Prefabs.specDMGResist buff when
                        // it dies.
                        if(damageReport.victimBody.HasBuff(Prefabs.specDMGResist))
                        {
                            base.Grant();
                        }
                    }
                }
            }
        }
        #endregion
    }
}
