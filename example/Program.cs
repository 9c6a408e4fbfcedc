// The start. It does the loader's part (BepInEx adds the plugin to its manager object, which runs
// Awake) and the game's part (its start-up, then the Eclipse menu or an Eclipse run), and prints
// what happened.
//   (no command)                         the log of loading
//   run <level> <survivor> [body ...]    an Eclipse run: difficulty, Karma, a stage, bodies hit, the win
//   menu <survivor>:<level> ...          the Eclipse menu: medals, the Karma box, the layout, Escape
using System;
using System.Linq;
using HostStandIn;
using KarmaClimb;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.UI;

// Game.Boot comes after the plugin, so any hook the plugin adds on waking is already in place
// while Boot builds the rules, catalogs, unlockables and body prefabs.
new GameObject("BepInEx_Manager").AddComponent<KarmaClimbPlugin>();
Game.Boot();

// With no arguments FirstOrDefault gives null, so the program exits with 0 after printing only
// what the two lines above logged.
switch (args.FirstOrDefault())
{
    case null:
        return 0;
    // The guard needs a level and a survivor; a level that is not a whole number falls through to
    // the usage line and exit code 1.
    case "run" when args.Length >= 3 && int.TryParse(args[1], out int level):
        RunCommand(level, args[2], args.Skip(3).ToArray());
        return 0;
    case "menu" when args.Length >= 2:
        // Each spec is split at its colons, e.g. Huntress:5 gives Huntress and 5; MenuCommand
        // reads parts 0 and 1, so a spec with no colon throws there.
        MenuCommand(args.Skip(1).Select(spec => spec.Split(':')).ToArray());
        return 0;
    default:
        Console.Error.WriteLine("usage: example [run <level> <survivor> [body ...] | menu <survivor>:<level> ...]");
        return 1;
}

static void RunCommand(int level, string survivor, string[] bodies)
{
    // Starting the run also makes this process the server, so the server-only Karma effects apply
    // to everything below.
    EclipseRun run = Game.StartEclipseRun(level, survivor);
    DifficultyDef difficulty = DifficultyCatalog.GetDifficultyDef(run.ruleBook.FindDifficulty());
    Console.WriteLine($"\nEclipse run at level {level} as {survivor}");
    Console.WriteLine($"Difficulty: {Language.GetString(difficulty.nameToken)}\n{Language.GetString(difficulty.descriptionToken)}");
    Console.WriteLine($"Karma: {run.karmaManager.karma}");
    run.karmaManager.ModifyKarma(1);
    Console.WriteLine($"Karma after ModifyKarma(+1): {run.karmaManager.karma}");

    // By the time StartStage returns, the scene has been populated and one frame has run, so the
    // values printed below already include what any hooks changed.
    Stage stage = Game.StartStage();
    Console.WriteLine($"\nStage: interactable credit {stage.sceneDirector.interactableCredit}");
    foreach (CombatDirector director in stage.combatDirectors)
        Console.WriteLine($"  combat director: credit multiplier {director.creditMultiplier:0.##}, gold reward coefficient {director.goldRewardCoefficient:0.##}");
    TeleporterInteraction teleporter = stage.teleporter;
    Console.WriteLine($"  teleporter: {teleporter.shrineBonusStacks} Mountain stack(s), {teleporter.bossCount} boss(es), {teleporter.rewardCount} reward(s)");
    // A tier is listed only when its isAvailable accepts the default elite rules, so a tier gated
    // on Karma appears only in runs that reach that level.
    Console.WriteLine("  elites that can spawn: " + string.Join(", ", CombatDirector.eliteTiers
        .Where(tier => tier.isAvailable(SpawnCard.EliteRules.Default))
        .SelectMany(tier => tier.eliteTypes.Select(elite => $"{elite.name} (cost x{tier.costMultiplier})"))));

    foreach (string name in bodies.Length > 0 ? bodies : new[] { "LemurianBody", "FalseSonBossBody" })
    {
        CharacterBody body = Game.Spawn(name);
        string aspect = EquipmentCatalog.GetEquipmentDef(body.inventory.GetEquipmentIndex())?.name ?? "none";
        Console.WriteLine($"\n{name}: team {body.teamComponent.teamIndex}, damage {body.damage:0.##}, attack speed {body.attackSpeed:0.##}, max health {body.maxHealth:0.##}, aspect {aspect}");
        // Each hit is a fifth of the current maximum health, e.g. 96 for 480; Game.Hit reports the
        // health actually lost, which can differ from this.
        float hit = body.maxHealth * 0.2f;
        for (int i = 0; i < 3; i++)
            Console.WriteLine($"  hit for {hit:0.##}: took {Game.Hit(body, hit):0.##}, buffs: {Buffs(body)}");
        // Five seconds of game time pass here, so timed buffs can run out before the fourth hit.
        Game.Step(5f);
        Console.WriteLine($"  5 seconds later, buffs: {Buffs(body)}");
        Console.WriteLine($"  hit for {hit:0.##}: took {Game.Hit(body, hit):0.##}, buffs: {Buffs(body)}");
        foreach (TemporaryOverlayInstance overlay in body.modelLocator.modelTransform.GetComponent<CharacterModel>().temporaryOverlays)
            Console.WriteLine($"  overlay: {overlay.originalMaterial.name} for {overlay.duration}s");
    }

    string unlocked = Game.WinRun();
    Console.WriteLine($"\nWon the run: {(unlocked == null ? "nothing unlocked" : "unlocked " + unlocked)}");
}

// timedBuffs is read by its keys, so each buff appears once by name, and an empty collection
// prints none.
static string Buffs(CharacterBody body) => body.timedBuffs.Count == 0 ? "none" : string.Join(", ", body.timedBuffs.Keys.Select(buff => buff.name));

static void MenuCommand(string[][] survivors)
{
    foreach (string[] survivor in survivors)
        Game.Unlock(survivor[0], int.Parse(survivor[1]));
    EclipseRunScreenController screen = Game.OpenEclipseScreen();
    // One frame runs Start, Update and LateUpdate on the new screen's behaviours, so whatever they
    // build or place exists before it is read.
    Game.Step();

    foreach (string[] survivor in survivors)
    {
        Game.ChooseSurvivor(screen, survivor[0]);
        Console.WriteLine($"\n{survivor[0]}'s medals:");
        // Passing true includes inactive medals, and ordering by level prints them from 1 upward
        // whatever their order in the hierarchy.
        foreach (EclipseDifficultyMedalDisplay medal in screen.GetComponentsInChildren<EclipseDifficultyMedalDisplay>(true).OrderBy(m => m.eclipseLevel))
        {
            Sprite shown = medal.iconImage.sprite;
            string state = shown == medal.completeSprite ? "complete" : shown == medal.incompleteSprite ? "incomplete" : "unearned";
            Console.WriteLine($"  {medal.eclipseLevel,2} {state,-10} {shown.name}");
        }
    }

    // Find gives null when nothing has this path, so the next line throws if the Karma box is
    // missing.
    Transform box = screen.transform.Find("Main Panel/GenericMenuButtonPanel/KarmaClimbKarmaPanel");
    Console.WriteLine("\nKarma box: " + Language.GetString(box.Find("KarmaHeading").GetComponent<LanguageTextMeshController>().token));
    foreach (Transform badge in box.Find("KarmaBadgeRow"))
    {
        TooltipProvider tooltip = badge.GetComponent<TooltipProvider>();
        Console.WriteLine($"  {badge.name} [{badge.GetComponent<Image>().sprite.name}] {Language.GetString(tooltip.titleToken)}");
        Console.WriteLine("    " + Language.GetString(tooltip.bodyToken).Replace("\n", "\n    "));
    }
    Console.WriteLine("  " + Language.GetString(box.Find("KarmaHint").GetComponent<LanguageTextMeshController>().token));
    Console.WriteLine($"  box top-left {Corner((RectTransform)box, 1)}, under the description's bottom-left {Corner((RectTransform)box.parent.Find("Description"), 0)}");

    RectTransform right = (RectTransform)screen.transform.Find("Main Panel/RightPanel");
    Console.WriteLine($"\nRight panel: width {right.rect.width}, top-left {Corner(right, 1)}, top-right {Corner(right, 2)}");

    // Escape counts as pressed for this one frame only, because Step clears the pressed keys
    // afterwards.
    Game.Step(0f, KeyCode.Escape);
    // A destroyed Unity object tests as false, so this shows whether the Escape frame destroyed
    // the screen.
    Console.WriteLine($"\nEscape pressed: the Eclipse screen is {(screen ? "still open" : "closed")}");
}

// GetWorldCorners fills the corners clockwise from the bottom-left: 0 bottom-left, 1 top-left, 2
// top-right, 3 bottom-right.
static Vector3 Corner(RectTransform rect, int index)
{
    Vector3[] corners = new Vector3[4];
    rect.GetWorldCorners(corners);
    return corners[index];
}
