/*
 * Checks each job of the mod end to end. The game is loaded through a loader, enemies are spawned,
 * hit, moved, pooled and destroyed through the manager, and frames are run with keys held. The
 * results are then read back from the label objects under each enemy. The manager, the loaded
 * plugin, the config file and the Label, Text and Fill lookups come from the ModTest base, and
 * StartWith is given the config text a test starts from. Expected values are exact, so a change to
 * a default size, offset or format shows up here.
 */
using Assets.Scripts.Actors.Enemies;
using HarmonyLib;
using MelonLoader;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace ShowEnemyHpMod.Tests;

/// <summary>One test a job, through the loaders, the engine's frames and the game's enemies.</summary>
public class JobTests : ModTest
{
    [Fact]
    public void BepInExLoadsThePluginWhichWritesTheDefaultConfigOnTheFirstFrame()
    {
        Assert.IsType<BepInEntry>(Game.Plugin);
        // The BepInEx plugin writes no config before the first frame; after it, the file holds all
        // five defaults.
        Assert.False(Game.ConfigBeforeFirstFrame);
        foreach (var line in new[] { "Scale = 0.03", "VerticalOffset = -0.25", "ColorScheme = Classic", "DisplayMode = Numeric", "Font = Default" })
            Assert.Contains(line, Game.ConfigAfterFirstFrame);
    }

    [Fact]
    public void MelonLoaderLoadsTheModThroughMelonInfoAndItUnpatchesOnQuit()
    {
        const string OWNER = "com.example.showenemyhp";
        // Loading the same assembly through MelonLoader gives the MelonEntry, whose patch on
        // Enemy.InitEnemy is owned by OWNER.
        Assert.IsType<MelonEntry>(MelonModLoader.Load(typeof(ModCore).Assembly));
        Assert.Contains(OWNER, Harmony.GetPatchInfo(AccessTools.Method(typeof(Enemy), nameof(Enemy.InitEnemy)))!.Owners);
        Assert.NotNull(Label(Manager.SpawnEnemy(1, 100, default)));

        // Quitting must leave no patch owned by OWNER on any method.
        Application.Quit();
        Assert.DoesNotContain(Harmony.GetAllPatchedMethods(), m => Harmony.GetPatchInfo(m)!.Owners.Contains(OWNER));

        // Harmony unpatches by patch method, and both loaders patch with the same methods, so the
        // BepInEx patches went too: they are put back for the other tests.
        new Harmony("com.telrarex.showenemyhp").PatchAll(typeof(ModCore).Assembly);
    }

    [Fact]
    public void ConfigIsReadAtStartClampedDefaultedAndWrittenBackAnnotated()
    {
        // Scale 1 is clamped to 0.2, the unreadable "high" falls back to the -0.25 default, and
        // "aurora" matches Aurora ignoring case; the file is then rewritten with comments and the
        // cleaned values.
        StartWith("Scale = 1\nVerticalOffset = high\nColorScheme = aurora\n");

        Assert.Equal((0.2f, -0.25f, HpColorScheme.Aurora), (ModConfig.Scale, ModConfig.VerticalOffset, ModConfig.ColorScheme));
        var written = File.ReadAllText(ConfigFile);
        foreach (var line in new[] { "# Scale adjusts", "Scale = 0.2", "VerticalOffset = -0.25", "ColorScheme = Aurora" })
            Assert.Contains(line, written);
    }

    [Fact]
    public void ASpawnedEnemyShowsItsHealthAsANumberAboveItsHead()
    {
        // Spawned at (1, 0, 2), the label is expected 1.75 above the enemy, 2500 hp reads "2.50K",
        // and with no Font set the default LiberationSans SDF is used.
        var enemy = Manager.SpawnEnemy(1, 2500, new Vector3(1f, 0f, 2f));

        Assert.True(Label(enemy)!.gameObject.activeInHierarchy);
        Assert.Equal(new Vector3(1f, 1.75f, 2f), Label(enemy)!.position);
        Assert.Equal("2.50K", Text(enemy).text);
        Assert.Equal("LiberationSans SDF", Text(enemy).font!.name);
    }

    [Fact]
    public void TheLabelFollowsAndRefreshesEachFrameAndOnDamage()
    {
        var enemy = Manager.SpawnEnemy(1, 2000, default);
        enemy.destination = new Vector3(4f, 0f, 0f);
        enemy.hp = 1500;
        // One frame both moves the enemy to its destination and refreshes the label, so hp set
        // directly, without a hit, shows as "1.50K".
        Engine.RunFrame();
        Assert.Equal(new Vector3(4f, 1.75f, 0f), Label(enemy)!.position);
        Assert.Equal("1.50K", Text(enemy).text);

        // 1000 damage leaves 500 of 2000, a quarter, so the colour is the palette's value at 0.25.
        Manager.Hit(enemy, 1000);
        Assert.Equal("500", Text(enemy).text);
        Assert.Equal(HpPalette.FromPercent(0.25f), Text(enemy).color);

        // A pooled enemy has lost its label; damage brings one back.
        Manager.RemoveEnemy(enemy);
        enemy.Damage(100);
        Assert.Equal("400", Text(enemy).text);
    }

    [Fact]
    public void BarModeShowsAFillThatIsAShareOfTheFullWidth()
    {
        // 400 hp minus 300 leaves a quarter, so the fill is a quarter of the 59.6-wide bar, 14.9.
        StartWith("DisplayMode = Bar");
        var enemy = Manager.SpawnEnemy(1, 400, default);
        Manager.Hit(enemy, 300);

        Assert.False(Text(enemy).gameObject.activeSelf);
        Assert.True(Fill(enemy).parent!.gameObject.activeSelf);
        Assert.Equal(59.6f * 0.25f, Fill(enemy).sizeDelta.x, 3);
    }

    [Fact]
    public void F2HidesEveryLabelAndShowsThemAgainRefreshed()
    {
        var enemies = new[] { Manager.SpawnEnemy(1, 100, default), Manager.SpawnEnemy(2, 100, default) };
        // Both labels hide on the first F2, and the hit taken while hidden must show on the second
        // F2 as "60".
        Engine.RunFrame(KeyCode.F2);
        Assert.All(enemies, e => Assert.False(Label(e)!.gameObject.activeInHierarchy));

        Manager.Hit(enemies[0], 40);
        Engine.RunFrame(KeyCode.F2);
        Assert.All(enemies, e => Assert.True(Label(e)!.gameObject.activeInHierarchy));
        Assert.Equal("60", Text(enemies[0]).text);
    }

    [Fact]
    public void CtrlRRereadsTheFileIntoTheLabelsAlreadyUp()
    {
        var enemy = Manager.SpawnEnemy(1, 100, default);
        File.WriteAllText(ConfigFile, "Scale = 0.1\nDisplayMode = Bar\nColorScheme = Electric\nFont = NotoSansSC");
        // R without Control leaves the file unread, so the scale stays at the 0.03 default.
        Engine.RunFrame(KeyCode.R);
        Assert.Equal(0.03f, Label(enemy)!.localScale.x);

        // With Control held, the new file applies to the label already up: scale 0.1, bar mode
        // with the Electric fill (red channel 1) and the Noto font.
        Engine.RunFrame(KeyCode.LeftControl, KeyCode.R);
        Assert.Equal(0.1f, Label(enemy)!.localScale.x);
        Assert.False(Text(enemy).gameObject.activeSelf);
        Assert.Equal(1f, Fill(enemy).GetComponent<Image>().color.r, 3);
        Assert.Equal("NotoSansSC-Bold SDF", Text(enemy).font!.name);
    }

    [Fact]
    public void ALabelGoesWithItsDestroyedOrRemovedEnemy()
    {
        var destroyed = Manager.SpawnEnemy(1, 100, default);
        var removed = Manager.SpawnEnemy(2, 100, default);
        var label = Label(destroyed)!;

        Object.Destroy(destroyed.gameObject);
        Manager.RemoveEnemy(removed);
        // == on a Unity object reports a destroyed one as null, which Assert.Null on the plain
        // reference would not.
        Assert.True(label == null);
        Assert.Null(Label(removed));
        // Both ways out, destroying and pooling, leave no entry in either of ModCore's maps by id.
        Assert.Empty(ModCore.enemyUIContextsById);
        Assert.Empty(ModCore.enemiesById);
    }

    [Theory]
    [InlineData("Font = NotoSansSC", "NotoSansSC-Bold SDF")]
    [InlineData("Font = Comic", "LiberationSans SDF")]
    public void TheFontSettingPicksTheLabelsFont(string config, string font)
    {
        StartWith(config);
        Assert.Equal(font, Text(Manager.SpawnEnemy(1, 100, default)).font!.name);
    }
}
