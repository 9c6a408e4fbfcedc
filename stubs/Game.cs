// Stand-in for the game itself, around the mod: its start-up (catalogs, rules, unlockables, body
// prefabs), the player's profile, the Eclipse screen, runs, stages, bodies, damage and the frame
// loop. The example and the tests drive the mod through it.
using System;
using System.Collections.Generic;
using System.Linq;
using R2API;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace HostStandIn
{
    public static class Game
    {
        /// <summary>
        /// The game has many more survivors; here there are only these three, each with one body
        /// prefab.
        /// </summary>
        public static readonly string[] Survivors = { "Commando", "Huntress", "Mage" };
        // The unlockables that the player's profile holds, by name.
        public static readonly HashSet<string> Profile = new HashSet<string>();
        public static string DisplayedSurvivor;

        // The game's start-up: its difficulties, rules, text, unlockables and body prefabs.
        public static void Boot()
        {
            RuleCatalog.Rules.Clear();
            RuleDef difficulty = AddRule("Difficulty");
            for (int level = 1; level <= 8; level++)
            {
                DifficultyCatalog.Defs[DifficultyIndex.Eclipse1 + level - 1] = new DifficultyDef(3f, $"ECLIPSE_{level}_NAME",
                    $"Textures/DifficultyIcons/texDifficultyEclipse{level}Icon", $"ECLIPSE_{level}_DESCRIPTION",
                    ColorCatalog.GetColor(ColorCatalog.ColorIndex.HardDifficulty), "e" + level, true);
                Language.Strings[$"ECLIPSE_{level}_NAME"] = $"Eclipse ({level})";
                Language.Strings[$"ECLIPSE_{level}_DESCRIPTION"] = $"Starts at baseline Monsoon difficulty, with the Eclipse modifiers 1 to {level}.";
            }
            foreach (DifficultyIndex index in DifficultyCatalog.Defs.Keys.Concat(DifficultyAPI.Added.Keys))
                AddChoice(difficulty, "Difficulty." + index).difficultyIndex = index;

            RuleDef karma = AddRule("Karma.InitialLevel");
            AddChoice(karma, "Karma.InitialLevel.KarmaDisabled").extraData = 0;
            for (int level = 1; level <= 8; level++)
            {
                RuleChoiceDef choice = AddChoice(karma, "Karma.InitialLevel." + level);
                choice.extraData = level;
                choice.sprite = new Sprite { name = "texKarma" + level };
            }

            List<UnlockableDef> unlockables = new List<UnlockableDef>();
            foreach (string survivor in Survivors)
            {
                unlockables.Add(new UnlockableDef { name = "Characters." + survivor, cachedName = "Characters." + survivor });
                for (int level = 1; level <= 8; level++)
                    unlockables.Add(new UnlockableDef { name = $"Eclipse.{survivor}.{level}", cachedName = $"Eclipse.{survivor}.{level}", nameToken = $"ECLIPSE_{level}_NAME" });
            }
            UnlockableCatalog.SetUnlockableDefs(unlockables.ToArray());

            GameObject prefabs = new GameObject("Prefabs");
            // The prefabs hang under an inactive object, so Step never runs their behaviours; in
            // the game, prefabs are assets outside any scene.
            prefabs.SetActive(false);
            BodyCatalog.Prefabs.Clear();
            foreach (string survivor in Survivors)
                AddBody(prefabs, survivor + "Body", TeamIndex.Player, 110f, 12f);
            AddBody(prefabs, "LemurianBody", TeamIndex.Monster, 480f, 11f);
            foreach (string boss in new[] { "BrotherHurtBody", "MiniVoidRaidCrabBodyPhase1", "FalseSonBossBody", "SolusWingBody" })
                AddBody(prefabs, boss, TeamIndex.Monster, 2000f, 16f);

            BuffDef armor = new BuffDef { name = "bdBrotherArmor", iconSprite = new Sprite { name = "texBuffBrotherArmor" } };
            ContentAddition.AddBuffDef(armor);
            BrotherSuperArmorController brotherArmor = AddBody(prefabs, "BrotherBody", TeamIndex.Monster, 2000f, 16f).AddComponent<BrotherSuperArmorController>();
            brotherArmor.healthThreshold = 0.1f;
            brotherArmor.buffToApply = armor;
            brotherArmor.buffDuration = 5f;
            brotherArmor.requiredKarma = 1;
            brotherArmor.applicationEffectPrefab = new GameObject("BrotherArmorEffect");
            CharacterModel.shieldBoosterOverlay = new Material { name = "matShieldBoosterOverlay" };
        }

        private static RuleDef AddRule(string name) => RuleCatalog.Rules[name] = new RuleDef { globalName = name };

        private static RuleChoiceDef AddChoice(RuleDef rule, string name)
        {
            RuleChoiceDef choice = new RuleChoiceDef { globalName = name, ruleDef = rule };
            rule.choices.Add(choice);
            return choice;
        }

        private static GameObject AddBody(GameObject prefabs, string name, TeamIndex team, float health, float damage)
        {
            GameObject prefab = new GameObject(name);
            prefab.transform.SetParent(prefabs.transform, false);
            GameObject model = new GameObject("Model");
            model.transform.SetParent(prefab.transform, false);
            model.AddComponent<CharacterModel>();

            CharacterBody body = prefab.AddComponent<CharacterBody>();
            body.baseMaxHealth = health;
            body.baseDamage = damage;
            body.healthComponent = prefab.AddComponent<HealthComponent>();
            body.healthComponent.body = body;
            body.teamComponent = prefab.AddComponent<TeamComponent>();
            body.teamComponent.teamIndex = team;
            body.inventory = prefab.AddComponent<Inventory>();
            body.modelLocator = prefab.AddComponent<ModelLocator>();
            body.modelLocator.modelTransform = model.transform;
            BodyCatalog.Prefabs[name] = prefab;
            return prefab;
        }

        // The highest level N whose Eclipse.S.N the profile holds, 1 when it holds none.
        public static int HighestEclipseLevel(string survivor) =>
            Enumerable.Range(2, EclipseRun.maxEclipseLevel - 1).Where(n => Profile.Contains($"Eclipse.{survivor}.{n}")).DefaultIfEmpty(1).Max();

        // Gives the profile Eclipse.S.2 up to the level, those that the catalog has.
        public static void Unlock(string survivor, int level)
        {
            for (int n = 2; n <= level; n++)
                if (UnlockableCatalog.GetUnlockableDef($"Eclipse.{survivor}.{n}"))
                    Profile.Add($"Eclipse.{survivor}.{n}");
        }

        // One frame: Start once, then Update and LateUpdate, then the pending destroys.
        public static void Step(float seconds = 0f, params KeyCode[] keys)
        {
            // Time.deltaTime is set by hand here, although it is read-only in Unity, so a single
            // step can stand for any span of time, e.g. five seconds.
            Time.deltaTime = seconds;
            Input.Pressed.UnionWith(keys);
            MonoBehaviour[] live = GameObject.Scene.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToArray();
            foreach (MonoBehaviour behaviour in live.Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
            foreach (string message in new[] { "Update", "LateUpdate" })
                foreach (MonoBehaviour behaviour in live)
                    behaviour.Send(message);
            Object.FlushDestroyed();
            Input.Pressed.Clear();
        }

        // The Eclipse screen; Back closes it.
        public static EclipseRunScreenController OpenEclipseScreen()
        {
            // The screen is put together by hand with fixed sizes and positions, whereas the game
            // loads it from a prefab; only the children that are looked up by name are made.
            GameObject screen = new GameObject("EclipseRunScreen", typeof(RectTransform));
            screen.SetActive(false);
            RectTransform main = Child(screen.transform, "Main Panel", 0f, 0f, 1920f, 1080f);
            RectTransform left = Child(main, "GenericMenuButtonPanel", -500f, 0f, 600f, 900f);
            Child(left, "Description", 0f, 250f, 560f, 160f);

            RectTransform right = Child(main, "RightPanel", 560f, 0f, 640f, 800f);
            right.gameObject.AddComponent<Image>().sprite = new Sprite { name = "texUIPanel" };
            right.gameObject.AddComponent<VerticalLayoutGroup>().padding = new RectOffset(12, 12, 12, 12);
            Child(right, "BlurPanel", 0f, 0f, 0f, 0f);
            Child(right, "BorderImage", 0f, 0f, 0f, 0f).gameObject.AddComponent<Image>();

            RectTransform block = Child(right, "DifficultyText", 0f, 200f, 600f, 300f);
            block.gameObject.AddComponent<VerticalLayoutGroup>();
            block.gameObject.AddComponent<LayoutElement>().preferredHeight = 300f;
            block.gameObject.AddComponent<ContentSizeFitter>();
            LanguageTextMeshController name = Child(block, "Name", 0f, 120f, 600f, 40f).gameObject.AddComponent<LanguageTextMeshController>();
            LanguageTextMeshController description = Child(block, "Description", 0f, -20f, 600f, 240f).gameObject.AddComponent<LanguageTextMeshController>();
            description.gameObject.AddComponent<LayoutElement>().preferredHeight = 240f;

            RectTransform row = Child(right, "MedalRow", 0f, -300f, 600f, 64f);
            row.gameObject.AddComponent<HorizontalLayoutGroup>().spacing = 4f;
            for (int level = 1; level <= 8; level++)
            {
                GameObject cell = Child(row, "Medal" + level, 68f * level - 306f, 0f, 64f, 64f).gameObject;
                EclipseDifficultyMedalDisplay medal = cell.AddComponent<EclipseDifficultyMedalDisplay>();
                medal.eclipseLevel = level;
                medal.iconImage = cell.AddComponent<Image>();
                medal.unearnedSprite = new Sprite { name = $"texEclipse{level}Unearned" };
                medal.incompleteSprite = new Sprite { name = $"texEclipse{level}Incomplete" };
                medal.completeSprite = new Sprite { name = $"texEclipse{level}Complete" };
            }

            Child(main, "BackButton", -800f, -450f, 200f, 60f).gameObject.AddComponent<Button>().onClick.AddListener(() => Object.Destroy(screen));

            EclipseRunScreenController controller = screen.AddComponent<EclipseRunScreenController>();
            controller.eclipseDifficultyName = name;
            controller.eclipseDifficultyDescription = description;
            screen.SetActive(true);
            return controller;
        }

        private static RectTransform Child(Transform parent, string name, float x, float y, float width, float height)
        {
            RectTransform rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
            rect.SetParent(parent, false);
            rect.anchoredPosition = new Vector2(x, y);
            rect.sizeDelta = new Vector2(width, height);
            return rect;
        }

        public static void ChooseSurvivor(EclipseRunScreenController screen, string survivor)
        {
            DisplayedSurvivor = survivor;
            screen.UpdateDisplayedSurvivor();
        }

        // Hosts an Eclipse run at the chosen level; its Karma starts at the chosen Karma choice.
        public static EclipseRun StartEclipseRun(int level, string survivor)
        {
            // NetworkServer.active is assigned directly here, although in UNet it is read-only and
            // becomes true only once a server is running.
            NetworkServer.active = true;
            EclipseRun run = new EclipseRun { chosenLevel = level, survivor = survivor };
            run.OverrideRuleChoices(new RuleChoiceMask(), new RuleChoiceMask(), 0UL);
            run.karmaManager = new KarmaManager { karma = run.ruleBook.Chosen("Karma.InitialLevel")?.extraData as int? ?? 0 };
            Run.Begin(run);
            return run;
        }

        // A stage starts: the scene director populates it, two combat directors wake and the teleporter starts.
        public static Stage StartStage()
        {
            Stage stage = new Stage();
            stage.Begin();
            GameObject directors = new GameObject("Director");
            stage.sceneDirector = directors.AddComponent<SceneDirector>();
            stage.sceneDirector.interactableCredit = 200;
            stage.sceneDirector.PopulateScene();
            stage.combatDirectors = new[] { directors.AddComponent<CombatDirector>(), directors.AddComponent<CombatDirector>() };
            stage.teleporter = new GameObject("Teleporter").AddComponent<TeleporterInteraction>();
            Step();
            return stage;
        }

        public static CharacterBody Spawn(string bodyName)
        {
            GameObject prefab = BodyCatalog.FindBodyPrefab(bodyName);
            if (!prefab)
                throw new ArgumentException($"The game has no body named {bodyName}.");
            CharacterBody body = Object.Instantiate(prefab).GetComponent<CharacterBody>();
            Step();
            return body;
        }

        // Returns the health that the hit took.
        public static float Hit(CharacterBody body, float damage)
        {
            float before = body.healthComponent.health;
            body.healthComponent.TakeDamageProcess(new DamageInfo { damage = damage });
            return before - body.healthComponent.health;
        }

        // Wins the run; an Eclipse run at L unlocks Eclipse.S.(L+1). Returns what it unlocked, or null.
        public static string WinRun()
        {
            string unlocked = null;
            if (Run.instance is EclipseRun run)
            {
                int level = EclipseRun.GetEclipseLevelFromRuleBook(run.ruleBook);
                string name = $"Eclipse.{run.survivor}.{level + 1}";
                if (level < EclipseRun.maxEclipseLevel && UnlockableCatalog.GetUnlockableDef(name))
                    Profile.Add(unlocked = name);
            }
            Run.End(Run.instance);
            NetworkServer.active = false;
            return unlocked;
        }
    }
}
