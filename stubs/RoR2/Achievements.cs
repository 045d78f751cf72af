// Stand-in for the game's achievements, runs and profile: achievements are found by their
// attribute once the plugins have loaded, follow the local user's current body, install server
// trackers while asked to, and grant their unlockable into the profile.
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2.Achievements;
using UnityEngine;

namespace RoR2
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RegisterAchievementAttribute : Attribute
    {
        public readonly string identifier;
        public readonly string unlockableRewardIdentifier;
        public readonly string prerequisiteAchievementIdentifier;
        public readonly Type serverTrackerType;

        public RegisterAchievementAttribute(string identifier, string unlockableRewardIdentifier, string prerequisiteAchievementIdentifier, Type serverTrackerType = null)
        {
            this.identifier = identifier;
            this.unlockableRewardIdentifier = unlockableRewardIdentifier;
            this.prerequisiteAchievementIdentifier = prerequisiteAchievementIdentifier;
            this.serverTrackerType = serverTrackerType;
        }
    }

    // In order of difficulty: Hard is Monsoon.
    public enum DifficultyIndex { Invalid = -1, Easy, Normal, Hard, Eclipse1, Eclipse2, Eclipse3, Eclipse4, Eclipse5, Eclipse6, Eclipse7, Eclipse8 }

    public class GameEndingDef : ScriptableObject
    {
        public bool isWin;
    }

    public class RuleBook
    {
        public DifficultyIndex difficulty;
        public DifficultyIndex FindDifficulty() { return this.difficulty; }
    }

    public class RunReport
    {
        public GameEndingDef gameEnding;
        public RuleBook ruleBook;
    }

    public class Run
    {
        public static event Action<Run, RunReport> onClientGameOverGlobal;

        internal static void GameOver(Run run, RunReport report)
        {
            onClientGameOverGlobal?.Invoke(run, report);
        }
    }

    public class UserProfile
    {
        private readonly HashSet<UnlockableDef> unlocks = new HashSet<UnlockableDef>();

        public bool HasUnlockable(UnlockableDef def) { return !def || this.unlocks.Contains(def); }
        public void GrantUnlockable(UnlockableDef def) { this.unlocks.Add(def); }
        public void RevokeUnlockable(UnlockableDef def) { this.unlocks.Remove(def); }
    }

    // The local user: its profile and current body, which its achievements follow.
    public class LocalUser
    {
        public readonly UserProfile userProfile = new UserProfile();
        public readonly List<BaseAchievement> achievements = new List<BaseAchievement>();
        public CharacterBody cachedBody { get; private set; }

        // Finds every registered achievement in the loaded assemblies and installs it.
        internal void InstallAchievements()
        {
            foreach (Type type in AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()))
            {
                RegisterAchievementAttribute attribute = (RegisterAchievementAttribute)Attribute.GetCustomAttribute(type, typeof(RegisterAchievementAttribute));
                if (attribute != null && typeof(BaseAchievement).IsAssignableFrom(type))
                {
                    BaseAchievement achievement = (BaseAchievement)Activator.CreateInstance(type, true);
                    achievement.Install(this, attribute);
                    this.achievements.Add(achievement);
                }
            }
        }

        internal void SetBody(CharacterBody body)
        {
            this.cachedBody = body;
            foreach (BaseAchievement achievement in this.achievements.ToList())
            {
                achievement.UpdateBodyRequirement();
            }
        }
    }
}

namespace RoR2.Achievements
{
    public abstract class BaseAchievement
    {
        public LocalUser localUser;
        internal RegisterAchievementAttribute definition;
        private BodyIndex requiredBodyIndex = BodyIndex.None;
        private BaseServerAchievement serverAchievement;
        public bool completed { get; private set; }
        public bool meetsBodyRequirement { get; private set; }
        public UserProfile userProfile { get { return this.localUser.userProfile; } }

        internal void Install(LocalUser user, RegisterAchievementAttribute attribute)
        {
            this.localUser = user;
            this.definition = attribute;
            this.requiredBodyIndex = this.LookUpRequiredBodyIndex();
            this.OnInstall();
        }

        internal void UpdateBodyRequirement()
        {
            CharacterBody body = this.localUser.cachedBody;
            bool meets = !this.completed && (this.requiredBodyIndex == BodyIndex.None || (body && body.bodyIndex == this.requiredBodyIndex));
            if (meets == this.meetsBodyRequirement)
            {
                return;
            }
            this.meetsBodyRequirement = meets;
            if (meets)
            {
                this.OnBodyRequirementMet();
            }
            else
            {
                this.OnBodyRequirementBroken();
            }
        }

        public virtual BodyIndex LookUpRequiredBodyIndex() { return BodyIndex.None; }
        public virtual void OnInstall() { }
        public virtual void OnUninstall() { }
        public virtual void OnBodyRequirementMet() { }
        public virtual void OnBodyRequirementBroken() { }

        protected void SetServerTracked(bool shouldTrack)
        {
            if (shouldTrack && this.serverAchievement == null && this.definition.serverTrackerType != null)
            {
                this.serverAchievement = (BaseServerAchievement)Activator.CreateInstance(this.definition.serverTrackerType, true);
                this.serverAchievement.achievement = this;
                this.serverAchievement.OnInstall();
            }
            else if (!shouldTrack && this.serverAchievement != null)
            {
                this.serverAchievement.OnUninstall();
                this.serverAchievement = null;
            }
        }

        // Grants the unlockable once, then stops tracking.
        public void Grant()
        {
            if (this.completed)
            {
                return;
            }
            this.completed = true;
            this.userProfile.GrantUnlockable(UnlockableCatalog.GetUnlockableDef(this.definition.unlockableRewardIdentifier));
            this.UpdateBodyRequirement();
            this.OnUninstall();
        }
    }

    public abstract class BaseServerAchievement
    {
        public BaseAchievement achievement;

        public virtual void OnInstall() { }
        public virtual void OnUninstall() { }

        protected void Grant()
        {
            this.achievement.Grant();
        }

        protected bool IsCurrentBody(CharacterBody body)
        {
            return body && this.achievement.localUser.cachedBody == body;
        }

        protected bool IsCurrentBody(GameObject gameObject)
        {
            return gameObject && this.IsCurrentBody(gameObject.GetComponent<CharacterBody>());
        }
    }

    // Granted by winning a run on Monsoon or harder with the required body.
    public abstract class BasePerSurvivorClearGameMonsoonAchievement : BaseAchievement
    {
        public override void OnBodyRequirementMet()
        {
            base.OnBodyRequirementMet();
            Run.onClientGameOverGlobal += this.OnClientGameOverGlobal;
        }

        public override void OnBodyRequirementBroken()
        {
            Run.onClientGameOverGlobal -= this.OnClientGameOverGlobal;
            base.OnBodyRequirementBroken();
        }

        private void OnClientGameOverGlobal(Run run, RunReport runReport)
        {
            if (runReport.gameEnding && runReport.gameEnding.isWin && runReport.ruleBook.FindDifficulty() >= DifficultyIndex.Hard && this.meetsBodyRequirement)
            {
                this.Grant();
            }
        }
    }
}
