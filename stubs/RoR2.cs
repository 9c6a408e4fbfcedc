// Stand-in for the game's RoR2 types that the mod calls: difficulties, language, rules, runs and
// Karma, unlockables, bodies, buffs, damage, elites and the stage's directors. Hooked methods run
// through their On.* events; HostStandIn.Game plays the game around them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public enum DifficultyIndex { Invalid = -1, Easy, Normal, Hard, Eclipse1, Eclipse2, Eclipse3, Eclipse4, Eclipse5, Eclipse6, Eclipse7, Eclipse8 }

    public class DifficultyDef
    {
        public readonly float scalingValue;
        public readonly string nameToken, iconPath, descriptionToken, serverTag;
        public readonly Color color;
        public readonly bool countsAsHardMode;
        public Sprite iconSprite;
        public bool foundIconSprite;

        public DifficultyDef(float scalingValue, string nameToken, string iconPath, string descriptionToken, Color color, string serverTag, bool countsAsHardMode)
        {
            this.scalingValue = scalingValue;
            this.nameToken = nameToken;
            this.iconPath = iconPath;
            this.descriptionToken = descriptionToken;
            this.color = color;
            this.serverTag = serverTag;
            this.countsAsHardMode = countsAsHardMode;
        }
    }

    public static class DifficultyCatalog
    {
        internal static readonly Dictionary<DifficultyIndex, DifficultyDef> Defs = new Dictionary<DifficultyIndex, DifficultyDef>();

        public static DifficultyDef GetDifficultyDef(DifficultyIndex index) =>
            Defs.TryGetValue(index, out DifficultyDef def) || R2API.DifficultyAPI.Added.TryGetValue(index, out def) ? def : null;
    }

    public static class ColorCatalog
    {
        public enum ColorIndex { HardDifficulty, LunarCoin }

        public static Color GetColor(ColorIndex index) =>
            index == ColorIndex.HardDifficulty ? new Color(0.94f, 0.37f, 0.33f) : new Color(0.68f, 0.75f, 0.98f);
    }

    public static class Language
    {
        internal static readonly Dictionary<string, string> Strings = new Dictionary<string, string>();

        // A token with no text reads as itself.
        public static string GetString(string token) =>
            R2API.LanguageAPI.Strings.TryGetValue(token, out string text) || Strings.TryGetValue(token, out text) ? text : token;
    }

    public class RuleDef
    {
        public string globalName;
        public List<RuleChoiceDef> choices = new List<RuleChoiceDef>();
    }

    public class RuleChoiceDef
    {
        public string globalName;
        public RuleDef ruleDef;
        public DifficultyIndex difficultyIndex = DifficultyIndex.Invalid;
        public Sprite sprite;
        public object extraData;
    }

    public class RuleChoiceMask { }

    public static class RuleCatalog
    {
        internal static readonly Dictionary<string, RuleDef> Rules = new Dictionary<string, RuleDef>();

        public static RuleDef FindRuleDef(string ruleDefGlobalName) => Rules.TryGetValue(ruleDefGlobalName, out RuleDef def) ? def : null;

        public static RuleChoiceDef FindChoiceDef(string globalName) =>
            On.RoR2.RuleCatalog.Wrap(name => Rules.Values.SelectMany(r => r.choices).FirstOrDefault(c => c.globalName == name))(globalName);
    }

    public class RuleBook
    {
        internal readonly List<RuleChoiceDef> choices = new List<RuleChoiceDef>();

        internal void Choose(RuleChoiceDef choice)
        {
            choices.RemoveAll(c => c.ruleDef == choice.ruleDef);
            choices.Add(choice);
        }

        internal RuleChoiceDef Chosen(string ruleName) => choices.FirstOrDefault(c => c.ruleDef.globalName == ruleName);

        public DifficultyIndex FindDifficulty() => Chosen("Difficulty")?.difficultyIndex ?? DifficultyIndex.Invalid;
    }

    public class Run
    {
        public static Run instance { get; internal set; }
        public static event Action<Run> onRunStartGlobal;
        public static event Action<Run> onRunDestroyGlobal;

        public readonly RuleBook ruleBook = new RuleBook();
        public KarmaManager karmaManager;
        public int loopClearCount;
        internal string survivor;

        internal static void Begin(Run run) { instance = run; onRunStartGlobal?.Invoke(run); }
        internal static void End(Run run) { onRunDestroyGlobal?.Invoke(run); instance = null; }
    }

    public class EclipseRun : Run
    {
        public static int maxEclipseLevel = 8;
        internal int chosenLevel;

        public static DifficultyIndex GetEclipseDifficultyIndex(int eclipseLevel) =>
            On.RoR2.EclipseRun.Wrap(level => DifficultyIndex.Eclipse1 + Math.Min(Math.Max(level, 1), 8) - 1)(eclipseLevel);

        public static int GetEclipseLevelFromRuleBook(RuleBook ruleBook) =>
            On.RoR2.EclipseRun.Wrap(book =>
            {
                DifficultyIndex index = book.FindDifficulty();
                return index >= DifficultyIndex.Eclipse1 && index <= DifficultyIndex.Eclipse8 ? index - DifficultyIndex.Eclipse1 + 1 : 0;
            })(ruleBook);

        // Puts the chosen level's difficulty and Karma choice into the rule book.
        public void OverrideRuleChoices(RuleChoiceMask mustInclude, RuleChoiceMask mustExclude, ulong runSeed) =>
            On.RoR2.EclipseRun.Wrap((self, include, exclude, seed) =>
            {
                int level = Math.Min(self.chosenLevel, maxEclipseLevel);
                foreach (string name in new[] { "Difficulty." + GetEclipseDifficultyIndex(level), "Karma.InitialLevel." + level })
                {
                    RuleChoiceDef choice = RuleCatalog.FindChoiceDef(name);
                    if (choice != null)
                        self.ruleBook.Choose(choice);
                }
            })(this, mustInclude, mustExclude, runSeed);
    }

    public class KarmaManager
    {
        public int karma;

        public void ModifyKarma(int amount) => On.RoR2.KarmaManager.Wrap((self, delta) => self.karma += delta)(this, amount);
    }

    public class UnlockableDef : ScriptableObject
    {
        public string cachedName, nameToken;
    }

    public static class UnlockableCatalog
    {
        private static readonly Dictionary<string, UnlockableDef> ByName = new Dictionary<string, UnlockableDef>();

        public static void SetUnlockableDefs(UnlockableDef[] unlockableDefs) =>
            On.RoR2.UnlockableCatalog.Wrap(defs =>
            {
                ByName.Clear();
                foreach (UnlockableDef def in defs)
                    ByName[def.cachedName] = def;
            })(unlockableDefs);

        public static UnlockableDef GetUnlockableDef(string name) => ByName.TryGetValue(name, out UnlockableDef def) ? def : null;
    }

    public enum BuffIndex { None = -1 }

    public class BuffDef : ScriptableObject
    {
        public bool canStack, isDebuff;
        public Sprite iconSprite;
        public BuffIndex buffIndex = BuffIndex.None;
    }

    public enum TeamIndex { Player, Monster }

    public class TeamComponent : MonoBehaviour
    {
        public TeamIndex teamIndex;
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public class CharacterModel : MonoBehaviour
    {
        public static Material shieldBoosterOverlay;
        public readonly List<TemporaryOverlayInstance> temporaryOverlays = new List<TemporaryOverlayInstance>();
    }

    public class TemporaryOverlayInstance
    {
        public float duration;
        public bool animateShaderAlpha, destroyComponentOnEnd;
        public AnimationCurve alphaCurve;
        public Material originalMaterial;

        public void AddToCharacterModel(CharacterModel characterModel) => characterModel.temporaryOverlays.Add(this);
    }

    public static class TemporaryOverlayManager
    {
        public static TemporaryOverlayInstance AddOverlay(GameObject gameObject) => new TemporaryOverlayInstance();
    }

    public class CharacterBody : MonoBehaviour
    {
        public static event Action<CharacterBody> onBodyStartGlobal;

        public float baseMaxHealth, baseDamage, baseAttackSpeed = 1f;
        public float maxHealth, damage, attackSpeed;
        public HealthComponent healthComponent;
        public TeamComponent teamComponent;
        public Inventory inventory;
        public ModelLocator modelLocator;
        // Each buff that is up, with the seconds it has left.
        public readonly Dictionary<BuffDef, float> timedBuffs = new Dictionary<BuffDef, float>();

        private void Start()
        {
            onBodyStartGlobal?.Invoke(this);
            RecalculateStats();
            healthComponent.health = maxHealth;
        }

        private void Update()
        {
            foreach (BuffDef buff in timedBuffs.Keys.ToArray())
                if ((timedBuffs[buff] -= Time.deltaTime) <= 0f)
                    timedBuffs.Remove(buff);
        }

        public void RecalculateStats()
        {
            // Only the base values and the three hooked multipliers enter the result here, unlike
            // the game, which also works in level growth, items and buffs around the hook's terms.
            R2API.RecalculateStatsAPI.StatHookEventArgs args = R2API.RecalculateStatsAPI.Collect(this);
            maxHealth = baseMaxHealth * (1f + args.healthMultAdd);
            damage = baseDamage * (1f + args.damageMultAdd);
            attackSpeed = baseAttackSpeed * (1f + args.attackSpeedMultAdd);
        }

        public bool HasBuff(BuffDef buffDef) => timedBuffs.ContainsKey(buffDef);

        public void AddTimedBuff(BuffDef buffDef, float duration)
        {
            if (buffDef.buffIndex == BuffIndex.None)
                return;
            // canStack is ignored here: adding a buff that is already up only keeps the longer of
            // the two timers, whereas the game gives a stackable buff another stack.
            bool first = !HasBuff(buffDef);
            timedBuffs[buffDef] = first ? duration : Math.Max(duration, timedBuffs[buffDef]);
            if (first)
                OnBuffFirstStackGained(buffDef);
        }

        private void OnBuffFirstStackGained(BuffDef buffDef) => On.RoR2.CharacterBody.Wrap((self, buff) => { })(this, buffDef);
    }

    public class DamageInfo
    {
        public float damage;
    }

    public class HealthComponent : MonoBehaviour
    {
        public CharacterBody body;
        public float health;

        public void TakeDamageProcess(DamageInfo damageInfo) =>
            On.RoR2.HealthComponent.Wrap((self, info) =>
            {
                float before = self.health;
                // The raw damage comes straight off health in this stub, with none of the armor,
                // shield, barrier or death handling of the game's own damage step.
                self.health = Math.Max(0f, self.health - info.damage);
                foreach (BrotherSuperArmorController armor in self.GetComponents<BrotherSuperArmorController>())
                    armor.OnDamageTaken(before - self.health);
            })(this, damageInfo);
    }

    // Gives its buff for buffDuration each time its body has lost healthThreshold of its maximum
    // health, while the run's Karma is at least requiredKarma.
    public class BrotherSuperArmorController : MonoBehaviour
    {
        public float healthThreshold, buffDuration;
        public int requiredKarma;
        public BuffDef buffToApply;
        public GameObject applicationEffectPrefab;
        private float lostSinceLastBuff;

        internal void OnDamageTaken(float amount)
        {
            CharacterBody body = GetComponent<CharacterBody>();
            if (Run.instance?.karmaManager == null || Run.instance.karmaManager.karma < requiredKarma)
                return;
            lostSinceLastBuff += amount;
            for (; lostSinceLastBuff >= healthThreshold * body.maxHealth; lostSinceLastBuff -= healthThreshold * body.maxHealth)
                body.AddTimedBuff(buffToApply, buffDuration);
        }
    }

    public static class BodyCatalog
    {
        internal static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

        public static GameObject FindBodyPrefab(string bodyName) => Prefabs.TryGetValue(bodyName, out GameObject prefab) ? prefab : null;
    }

    public enum EquipmentIndex { None = -1 }

    public class EquipmentDef : ScriptableObject
    {
        public EquipmentIndex equipmentIndex;
    }

    public static class EquipmentCatalog
    {
        internal static readonly List<EquipmentDef> Defs = new List<EquipmentDef>();

        /// <summary>
        /// An index past the end of Defs throws here, while the game's catalog returns null for an
        /// out-of-range index.
        /// </summary>
        public static EquipmentDef GetEquipmentDef(EquipmentIndex index) => index == EquipmentIndex.None ? null : Defs[(int)index];
    }

    public class Inventory : MonoBehaviour
    {
        private EquipmentIndex equipment = EquipmentIndex.None;
        public void SetEquipmentIndex(EquipmentIndex newEquipmentIndex) => equipment = newEquipmentIndex;
        public EquipmentIndex GetEquipmentIndex() => equipment;
    }

    public class EliteDef : ScriptableObject
    {
        public EquipmentDef eliteEquipmentDef;

        // Each elite comes with its aspect, the equipment that makes a body that elite.
        internal static EliteDef Create(string name)
        {
            EquipmentDef aspect = new EquipmentDef { name = "Affix" + name, equipmentIndex = (EquipmentIndex)EquipmentCatalog.Defs.Count };
            EquipmentCatalog.Defs.Add(aspect);
            return new EliteDef { name = name, eliteEquipmentDef = aspect };
        }
    }

    public static class RoR2Content
    {
        public static class Elites
        {
            public static readonly EliteDef Fire = EliteDef.Create("Blazing");
            public static readonly EliteDef Lightning = EliteDef.Create("Overloading");
            public static readonly EliteDef Ice = EliteDef.Create("Glacial");
            public static readonly EliteDef Poison = EliteDef.Create("Malachite");
            public static readonly EliteDef Haunted = EliteDef.Create("Celestine");
            public static readonly EliteDef Lunar = EliteDef.Create("Perfected");
        }
    }

    public static class DLC1Content
    {
        public static class Elites
        {
            public static readonly EliteDef Earth = EliteDef.Create("Mending");
            public static readonly EliteDef Void = EliteDef.Create("Voidtouched");
        }
    }

    public class SpawnCard
    {
        public enum EliteRules { Default, Lunar }
    }

    public class CombatDirector : MonoBehaviour
    {
        public class EliteTierDef
        {
            public float costMultiplier;
            public EliteDef[] eliteTypes;
            public Func<SpawnCard.EliteRules, bool> isAvailable;
            public bool canSelectWithoutAvailableEliteDef;
        }

        public const float baseEliteCostMultiplier = 6f;

        // The first tier, the Malachite tier from the first loop on, and Perfected on the moon.
        public static EliteTierDef[] eliteTiers =
        {
            new EliteTierDef
            {
                costMultiplier = baseEliteCostMultiplier,
                eliteTypes = new[] { RoR2Content.Elites.Fire, RoR2Content.Elites.Lightning, RoR2Content.Elites.Ice, DLC1Content.Elites.Earth },
                isAvailable = rules => rules == SpawnCard.EliteRules.Default
            },
            new EliteTierDef
            {
                costMultiplier = baseEliteCostMultiplier * 6f,
                eliteTypes = new[] { RoR2Content.Elites.Poison, RoR2Content.Elites.Haunted },
                isAvailable = rules => rules == SpawnCard.EliteRules.Default && Run.instance != null && Run.instance.loopClearCount > 0
            },
            new EliteTierDef
            {
                costMultiplier = baseEliteCostMultiplier,
                eliteTypes = new[] { RoR2Content.Elites.Lunar },
                isAvailable = rules => rules == SpawnCard.EliteRules.Lunar
            }
        };

        public float creditMultiplier = 1f;
        public float goldRewardCoefficient = 1f;

        private void Awake() => On.RoR2.CombatDirector.Wrap(self => { })(this);
    }

    public class SceneDirector : MonoBehaviour
    {
        public static event Action<SceneDirector> onPrePopulateSceneServer;
        public int interactableCredit;

        internal void PopulateScene()
        {
            // Only the event is raised; nothing is spawned from interactableCredit, unlike the
            // game's scene director, which populates the stage after this point.
            if (NetworkServer.active)
                onPrePopulateSceneServer?.Invoke(this);
        }
    }

    // Each Mountain shrine stack adds one boss and one reward.
    public class TeleporterInteraction : MonoBehaviour
    {
        public int shrineBonusStacks;
        public int bossCount = 1;
        public int rewardCount = 1;

        public void AddShrineStack()
        {
            shrineBonusStacks++;
            bossCount++;
            rewardCount++;
        }

        private void Start() => On.RoR2.TeleporterInteraction.Wrap(self => { })(this);
    }

    public class Stage
    {
        public static event Action<Stage> onServerStageBegin;
        public SceneDirector sceneDirector;
        public CombatDirector[] combatDirectors;
        public TeleporterInteraction teleporter;

        internal void Begin() => onServerStageBegin?.Invoke(this);
    }
}
