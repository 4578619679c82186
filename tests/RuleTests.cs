/*
 * Each test builds a district through Play, then runs UI commands or calls game objects directly
 * and compares costs, ids and flags with fixed values from that district. Some tests call what a
 * button would call, such as OnConstructClicked or Bookkeeper.Pay, to reach states the interface
 * blocks. SaveRuleTests sets the SaveStore backend by reflection so both backends run the same
 * steps. ModuleSettingsFillBlankFactorsWithOne rewrites a settings file and restores it in
 * finally.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SwissArmyKnife;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules of constructions: costs, modules, bonuses, variants, payments and legal status.</summary>
public class ConstructionRuleTests
{
    static UIBuildingBubble Bubble(int line, int row)
    {
        // Looks up the bubble among the children of the construction now on the plot.
        return Play.Plot(line, row).Construction.GetComponentInChildren<UIBuildingBubble>();
    }

    [Fact]
    public void ConstructionCostIncludesTheDemolitionOfWhatItReplaces()
    {
        Game game = Play.District();
        game.Do("click Bâtiments", "click Immeuble de logements", "point 7 9", "mouse");
        // The same housing costs 250 on the park at (7, 9), 280 on the housing at (1, 1) and 230
        // on empty (3, 5). Taking 230 as the price on empty terrain, the extra 20 and 50 pay the
        // demolition. The 50 matches what demolishing (1, 1) costs.
        Assert.Equal("250", Play.Text("ConstructionCost"));
        // Abandonner and twenty frames put the old construction back before the next preview.
        game.Do("click Abandonner", "frames 20", "click Immeuble de logements", "point 1 1", "mouse");
        Assert.Equal("280", Play.Text("ConstructionCost"));
        game.Do("click Abandonner", "frames 20", "click Immeuble de logements", "point 3 5", "mouse");
        Assert.Equal("230", Play.Text("ConstructionCost"));
    }

    [Fact]
    public void AbandoningAPreviewBringsTheOldConstructionBack()
    {
        Game game = Play.District();
        Construction park = Play.Plot(7, 9).Construction;
        string tenants = Play.Text("Tenants");
        game.Do("click Bâtiments", "click Immeuble de logements", "point 7 9", "mouse");
        // The preview only deactivates the park and already changes the tenant line. Abandoning
        // brings back the same object, the old line and zero spending.
        Assert.False(park.gameObject.activeSelf);
        Assert.NotEqual(tenants, Play.Text("Tenants"));

        game.Do("click Abandonner", "frames 1");
        Assert.Same(park, Play.Plot(7, 9).Construction);
        Assert.Equal(tenants, Play.Text("Tenants"));
        Assert.True(park.gameObject.activeSelf);
        Assert.Equal(0, Play.Spent);
    }

    [Fact]
    public void ModulesStayWithinTheirMinimumAndMaximum()
    {
        Play.District(1970);
        Construction offices = Play.Plot(3, 1).Construction;
        Module office = Tileshop.Instance.GetModule("OFFICE"), shop = Tileshop.Instance.GetModule("SHOP"), school = Tileshop.Instance.GetModule("SCHOOL");

        // For the 1970 offices, shops can't be added but can be removed, and a school can be
        // neither. With the slots set to two offices, removing an office is refused, so two is at
        // or below the office minimum.
        Assert.False(offices.CanAddModule(shop));
        Assert.True(offices.CanRemoveModule(shop));
        Assert.False(offices.CanAddModule(school));
        Assert.False(offices.CanRemoveModule(school));
        offices.ModulesPerSlot = new[] { office, office, shop, shop, shop, shop };
        Assert.False(offices.CanRemoveModule(office));
    }

    [Fact]
    public void ChoicesOfASlotAreOfferedWithinTheRules()
    {
        Game game = Play.District(1970);
        game.Do("click Info@3,1", "click Modifier", "click Module 1");

        // Choice 2 is disabled for slot 1 while choice 3 is allowed. Slot 2 shows the office
        // sprite.
        Assert.False(game.Find("Choix 2").GetComponent<Button>().interactable);
        Assert.True(game.Find("Choix 3").GetComponent<Button>().interactable);
        Assert.Equal("module_OFFICE", game.Find("Module 2").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void SlotsInTripletsAreChosenThreeAtATime()
    {
        Game game = Play.District();
        game.Do("click Info@1,1", "click Modifier", "click Module 5");

        // Choosing slot 5 of (1, 1) turns its whole triplet, slots 4 to 6, into question marks
        // while 1 to 3 keep H_SOCIAL.
        string[] sprites = Enumerable.Range(1, 6).Select(i => game.Find("Module " + i).GetComponent<Image>().sprite.name).ToArray();
        Assert.Equal(new[] { "module_H_SOCIAL", "module_H_SOCIAL", "module_H_SOCIAL", "question_mark", "question_mark", "question_mark" }, sprites);
    }

    [Fact]
    public void OneBonusOfATypeAndTheWallMalusComesBack()
    {
        Game game = Play.District(1950);
        Construction housing = Play.Plot(1, 3).Construction;
        // The 1950 housing at (1, 3) starts with the bad-wall malus.
        Assert.Equal("B_BADWALL", housing._initialWallMalus._id);
        game.Do("click Info@1,3", "click Modifier", "click Bonus 1", "click Choix bonus 3");
        Assert.Equal(new[] { "B_INSULATION" }, housing.Boni.Select(b => b._id));

        game.Do("click Choix bonus 8", "click Choix bonus 1", "click Choix bonus 2");
        // Boni keeps the bonuses in the order they were clicked.
        Assert.Equal(new[] { "B_INSULATION", "B_COMPOST", "B_GREENROOF" }, housing.Boni.Select(b => b._id));

        game.Do("click Choix bonus 3");
        // Clicking insulation again removes it. The wall malus then comes back, appended at the
        // end of Boni and also present in ModulesAndBoni.
        Assert.Equal(new[] { "B_COMPOST", "B_GREENROOF", "B_BADWALL" }, housing.Boni.Select(b => b._id));
        Assert.Contains(housing.ModulesAndBoni, m => m._id == "B_BADWALL");

        game.Do("click Choix bonus 5", "click Choix bonus 7");
        Assert.True(game.Shown("Bonus 5"));
    }

    [Fact]
    public void VariantArrowsWrapAround()
    {
        Game game = Play.District();
        // Going to the previous variant from the first wraps to the last, index 1, and its slot 6
        // is H_HIGH. Going to the next variant wraps back to 0.
        game.Do("click Bâtiments", "click Immeuble de logements", "point 3 5", "mouse", "click Variante précédente");
        Construction preview = Play.Plot(3, 5).Construction;
        Assert.Equal(1, preview.CurrentVariantIndex);
        Assert.Equal("Variante 2", Play.Text("VariantName"));
        Assert.Equal("H_HIGH", preview.ModulesPerSlot[5]._id);

        game.Do("click Variante suivante");
        Assert.Equal(0, preview.CurrentVariantIndex);
    }

    [Fact]
    public void ARefusedPaymentLeavesEverythingAsItWas()
    {
        Game game = Play.District();
        // Paying 2960 of the 3000 budget leaves 40, less than the 230 preview, so Construire is
        // disabled. Calling OnConstructClicked directly changes nothing, and a payment of 41 is
        // refused.
        Assert.True(Bookkeeper.Instance.Pay(2960));
        game.Do("click Bâtiments", "click Immeuble de logements", "point 3 5", "mouse");
        Assert.False(game.Find("Construire").GetComponent<Button>().interactable);
        Bubble(3, 5).OnConstructClicked();
        Assert.Equal(Visibility.AlmostReal, Play.Plot(3, 5).Construction.Visibility);
        Assert.Equal(2960, Play.Spent);
        Assert.False(Bookkeeper.Instance.Pay(41));

        // The 45 street is also more than the 40 left, so no road appears and spending stays at
        // 2960.
        game.Do("click Abandonner", "click Routes", "click Rue", "point 8 11", "mouse");
        Assert.Null(Play.Id(8, 11));
        Assert.Equal(2960, Play.Spent);
    }

    [Fact]
    public void LegalStatusDecidesWhatMayBeDoneWithABuilding()
    {
        Game game = Play.District(1950);
        // In 1950 the protected building at (3, 3) can be modified but not destroyed, and the
        // listed monument at (5, 5) neither. (5, 7) can only be destroyed, and the housing at (1,
        // 1) allows both. For these three plots, IsItLegalToBuildHere agrees with whether Détruire
        // is shown.
        game.Do("click Info@3,3");
        Assert.True(game.Shown("Modifier") && !game.Shown("Détruire"));
        Assert.Contains("Bâtiment protégé", game.Show());
        game.Do("click Info@5,5");
        Assert.True(!game.Shown("Modifier") && !game.Shown("Détruire"));
        Assert.Contains("Monument classé", game.Show());
        game.Do("click Info@5,7");
        Assert.True(!game.Shown("Modifier") && game.Shown("Détruire"));
        game.Do("click Info@1,1");
        Assert.True(game.Shown("Modifier") && game.Shown("Détruire"));

        Assert.False(Play.Plot(3, 3).IsItLegalToBuildHere());
        Assert.False(Play.Plot(5, 5).IsItLegalToBuildHere());
        Assert.True(Play.Plot(5, 7).IsItLegalToBuildHere());
    }

    [Fact]
    public void AbandoningAModificationRestoresTheModules()
    {
        Game game = Play.District();
        Construction housing = Play.Plot(1, 1).Construction;
        Module[] before = housing.ModulesAndBoni.ToArray();
        game.Do("click Info@1,1", "click Modifier", "click Module 1", "click Choix 3", "click Annuler");

        // Annuler puts back the same modules and bonuses, charges nothing and closes the bonus
        // choice.
        Assert.Equal(before, housing.ModulesAndBoni);
        Assert.Equal(0, Play.Spent);
        Assert.False(game.Shown("Aucun bonus"));
    }

    [Fact]
    public void PasteNeedsAConstructionOfTheSameType()
    {
        Game game = Play.District(1970);
        game.Do("click Info@1,1", "click Copier", "click Info@3,5", "click Modifier");
        // In 1970 the copy from (1, 1) can't be pasted on (3, 5). The park at (7, 9) is then
        // modified, copied and pasted onto (3, 9), which takes its two slots.
        Assert.False(game.Find("Coller").GetComponent<Button>().interactable);

        game.Do("click Fermer la bulle", "click Info@7,9", "click Modifier", "click Module 1", "click Choix 2", "click Valider",
            "click Info@7,9", "click Copier", "click Fermer la bulle", "click Info@3,9", "click Modifier", "click Coller", "click Valider");
        Assert.Equal(new[] { "PLAYGROUND", "GARDEN" }, Play.Plot(3, 9).Construction.ModulesPerSlot.Select(m => m._id));
        Assert.Empty(Play.Problems);
    }
}

/// <summary>Crossroads, networks, heatmaps and the pathfinder.</summary>
public class DistrictRuleTests
{
    [Fact]
    public void CrossroadSolutionFollowsTheSidesAndTheLargestRoad()
    {
        Play.District();
        Tile tile;
        int rotation;
        // A path and an avenue as the first and third sides give an avenue corner at 0°, so the
        // larger road sets the tile. One street and two paths give a street T at 90°.
        Assert.True(Tileshop.Instance.GetSolutionFor(RoadType.Path, RoadType.None, RoadType.Avenue, RoadType.None, out tile, out rotation));
        Assert.Equal("X_Corner_Avenue", tile.name);
        Assert.Equal(0, rotation);
        Tileshop.Instance.GetSolutionFor(RoadType.None, RoadType.Street, RoadType.Path, RoadType.Path, out tile, out rotation);
        Assert.Equal("X_T_Street", tile.name);
        Assert.Equal(90, rotation);
        // With no road on any side there is no solution, and tile is null.
        Assert.False(Tileshop.Instance.GetSolutionFor(RoadType.None, RoadType.None, RoadType.None, RoadType.None, out tile, out rotation));
        Assert.Null(tile);
    }

    [Fact]
    public void NetworkFloodFillsOnlyFromItsEntry()
    {
        Play.District();
        UndergroundNetwork gas = global::District.Instance._undergroundnetworksbyType[(int)UndergroundNetworkType.Gas];
        // A connection away from the entry connects nothing. The chain (11, 0), (10, 1), (9, 2)
        // reaches block (9, 1) but still not (5, 3), and after Clear nothing is connected.
        gas.SetConnectionActive(5, 4, true);
        Assert.False(gas.IsBlockConnected(5, 3));

        gas.SetConnectionActive(11, 0, true);
        gas.SetConnectionActive(10, 1, true);
        gas.SetConnectionActive(9, 2, true);
        Assert.True(gas.IsBlockConnected(9, 1));
        Assert.False(gas.IsBlockConnected(5, 3));

        gas.Clear();
        Assert.False(gas.IsBlockConnected(9, 1));
    }

    [Fact]
    public void MissingNetworkBlocksTheConstruction()
    {
        Game game = Play.District();
        game.Do("click Bâtiments", "click Centre sportif", "point 3 5", "mouse");
        // The sports centre on (3, 5) has no water, so the water warning shows and Construire is
        // disabled.
        Assert.True(Play.Label("Warning Water").gameObject.activeInHierarchy);
        Assert.False(game.Find("Construire").GetComponent<Button>().interactable);
    }

    [Fact]
    public void BestGradeShowsTheLastColourOfTheGradient()
    {
        Play.District();
        Block plot = Play.Plot(3, 5);
        // A value of 1 grades A with the colour from the gradient's last column. A value of 0 with
        // true grades D and hides the background.
        plot.DisplayValue01(1f);
        Assert.Equal("A", plot._heatMapLetter.text);
        Assert.Equal(plot._heatMapGradient.GetPixel(plot._heatMapGradient.width - 1, 1).g, plot._heatMapBackground.color.g);
        plot.DisplayValue01(0f, true);
        Assert.Equal("D", plot._heatMapLetter.text);
        Assert.False(plot._heatMapBackground.gameObject.activeSelf);
    }

    [Fact]
    public void OccupationIsTenantsOverBedsAndDurabilityIsTheWeightedMean()
    {
        Play.District();
        HeatmapManager maps = HeatmapManager.Instance;
        float tenants = maps.GetHeatmap(HeatmapType.Tenants).Value(1, 1), beds = maps.GetHeatmap(HeatmapType.Beds).Value(1, 1);
        // (1, 1) has 24 beds, and its occupation is tenants / beds clamped to 0..1. The empty plot
        // (3, 5) has an invalid occupation.
        Assert.Equal(24f, beds);
        Assert.Equal(Mathf.Clamp01(tenants / beds), maps.GetHeatmap(HeatmapType.OccupationTenants).Value(1, 1), 4);
        Assert.True(maps.GetHeatmap(HeatmapType.OccupationTenants).IsInvalid(3, 5));

        // Recomputes the social map at (3, 5). Each non-durability map with a non-zero social
        // weight adds weight × value, an invalid value adding 0 but still counting its weight, and
        // the result is clamped to 0..1. For example, weights 2 and 1 with values 0.5 and invalid
        // give (1 + 0) / 3 ≈ 0.33.
        float sum = 0f, weights = 0f;
        foreach (HeatmapType type in System.Enum.GetValues(typeof(HeatmapType)).Cast<HeatmapType>().Where(t => t < HeatmapType.Ecology || t > HeatmapType.Social))
        {
            float weight = maps.GetParametersForType(type)._weightsDurabilities[(int)Durability.Social];
            if (weight == 0f) continue;
            Heatmap map = maps.GetHeatmap(type);
            sum += map.IsInvalid(3, 5) ? 0f : weight * map.Value(3, 5);
            weights += weight;
        }
        Assert.Equal(Mathf.Clamp01(sum / weights), maps.GetHeatmap(HeatmapType.Social).Value(3, 5), 4);
    }

    [Fact]
    public void AccessIsWorseFarFromTheCityExitsAndOffTheRoads()
    {
        Play.District();
        Pathfinder.Instance.ComputeAccess(MotionStyle.Driving);
        // Driving access at (1, 12) beats that at (5, 2). (7, 12) takes infinite time by car but
        // 2/3 on foot.
        float near = Play.Plot(1, 12).AccessibilityPerMostionStyle[(int)MotionStyle.Driving];
        float far = Play.Plot(5, 2).AccessibilityPerMostionStyle[(int)MotionStyle.Driving];
        Assert.True(near > far);
        Assert.True(float.IsPositiveInfinity(Play.Plot(7, 12).GetSegmentTravelTime(MotionStyle.Driving)));
        Assert.Equal(2f / 3f, Play.Plot(7, 12).GetSegmentTravelTime(MotionStyle.Walking), 4);
    }

    [Fact]
    public void ModuleSettingsFillBlankFactorsWithOne()
    {
        string settings = Path.Combine(Application.streamingAssetsPath, "SettingsModules.txt");
        string text = File.ReadAllText(settings);
        // CRLF line ends make the parser cope with a trailing \r. The finally block restores the
        // file even when the district fails to load.
        File.WriteAllText(settings, text.Replace("\n", "\r\n"));
        try { Play.District(); } finally { File.WriteAllText(settings, text); }
        // A blank factor reads as 1, as H_SOCIAL's energy factor shows. A noise of 0 and a
        // reception factor of 1.2 are read as written.
        Assert.Equal(1, Tileshop.Instance.GetModule("POOL")._neededNetworks);
        Module social = Tileshop.Instance.GetModule("H_SOCIAL");
        Assert.Equal(1f, social._energyConsumptionFactor);
        Assert.Equal(0f, social._noise);
        Assert.Equal(1.2f, social._noiseReceptionFactor);
        Assert.True(Tileshop.Instance.GetModule("B_SOLAR")._isBonus);
        Assert.Equal(EffectRange.District, Tileshop.Instance.GetModule("SCHOOL")._serviceRange);
    }

    [Fact]
    public void UnknownLocalisationKeyIsShownAsItIs()
    {
        Play.District();
        var warnings = new List<string>();
        // An unknown key comes back unchanged, without the colour tag, and logs a warning that
        // names it. A known key is wrapped in the colour tag.
        Application.logMessageReceived += (message, stack, type) => { if (type == LogType.Warning) warnings.Add(message); };
        Assert.Equal("#NOPE", Localized.Text("#NOPE", "blue"));
        Assert.Contains(warnings, w => w.Contains("#NOPE"));
        Assert.Equal("<color=red>École</color>", Localized.Text("#SCHOOL", "red"));
    }

    [Fact]
    public void CameraIsKeptFromOneDistrictToTheNextAndMovesWithATransition()
    {
        Game game = Play.District();
        CameraControl control = CameraControl.Instance;
        // Moving from the origin to (1, 0, 0) shifts the pivot by 1 toward smaller x over twenty
        // frames.
        control.MoveWithTransition(Vector3.zero, new Vector3(1f, 0, 0));
        Vector3 start = control._cameraPivot.transform.position;
        game.Do("frames 20");
        Assert.Equal(start.x - 1f, control._cameraPivot.transform.position.x, 3);

        Vector3 kept = control._cameraPivot.transform.position;
        game.Do("click Menu", "click Era 2000");
        // Changing era keeps the pivot where it was.
        Assert.Equal(kept, CameraControl.Instance._cameraPivot.transform.position);
    }
}

/// <summary>The saves: both stores, loading rules and files from the platform.</summary>
public class SaveRuleTests
{
    /// <summary>
    /// Sets the private _backend field by reflection, so the same test body runs on each backend.
    /// </summary>
    static SaveStore Store(SaveStore.Backend backend)
    {
        SaveStore store = Object.FindObjectOfType<SaveStore>();
        typeof(SaveStore).GetField("_backend", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(store, backend);
        return store;
    }

    [Theory]
    [InlineData(SaveStore.Backend.Files)]
    [InlineData(SaveStore.Backend.PlayerPrefs)]
    public void StoreKeepsListsAndRemovesSaves(SaveStore.Backend backend)
    {
        Play.District();
        SaveStore store = Store(backend);
        Assert.True(store.CreateOrOverride("a", "first"));
        Assert.True(store.CreateOrOverride("b", "second"));
        // Overwriting a keeps a single entry. The names are sorted because their order isn't
        // asserted.
        Assert.True(store.CreateOrOverride("a", "again"));
        Assert.Equal(new[] { "a", "b" }, store.RefreshSavesNames().OrderBy(n => n));
        Assert.Equal("again", store.Load("a"));

        // After Remove, SavesNames is already updated, and loading a gives null or empty.
        Assert.True(store.Remove("a"));
        Assert.Equal(new[] { "b" }, store.SavesNames);
        Assert.True(string.IsNullOrEmpty(store.Load("a")));
    }

    [Fact]
    public void UnknownConstructionOnLoadFallsBackToEmptyTerrain()
    {
        Game game = Play.District();
        var save = new DistrictSave { Name = "inconnu", Undergrounds = new string[0] };
        // An unknown construction id loads (1, 1) as empty terrain but keeps the 12 spent.
        // Removing the save leaves none.
        save.AddBlock(new BlockSave { ConstructionId = "B_UNKNOWN", X = 1, Y = 1, SpentCash = 12 });
        Assert.True(save.Save());
        game.Do("click Ouvrir", "click inconnu", "frames 100");

        Assert.Equal("T_EMPTY", Play.Id(1, 1));
        Assert.Equal(12, Play.Spent);
        Assert.True(save.Remove());
        Assert.Empty(Saves.AllNames);
    }

    [Fact]
    public void PickedFilesReachTheListenersAndSavesAreExported()
    {
        Game game = Play.District();
        string text = Path.Combine(Application.persistentDataPath, "picked.txt");
        File.WriteAllText(text, "Bonjour");
        // A picked text file, given as a file URL, is shown in ImportedText.
        game.Do("pick text file://" + text, "frames 1");
        Assert.Equal("Bonjour", Play.Text("ImportedText"));

        string image = Path.Combine(Application.persistentDataPath, "picked.png");
        Application.CaptureScreenshot(image);
        Texture2D received = null;
        Object.FindObjectOfType<SaveStore>().m_ImageFileEvent.AddListener(t => received = t);
        // A screenshot picked as an image reaches the listener at screen width. The text file
        // picked as an image gives a texture 8 wide.
        game.Do("pick image " + image, "frames 1");
        Assert.Equal(Screen.width, received.width);
        game.Do("pick image " + text, "frames 1");
        Assert.Equal(8, received.width);

        File.WriteAllText(text, "Bonsoir");
        // After going back through the menu, a pick given as a plain path still reaches the label
        // in the new scene.
        game.Do("click Menu", "click Commencer", "pick text " + text, "frames 1");
        Assert.Equal("Bonsoir", Play.Text("ImportedText"));

        // ExportFile writes the text to export.save under the persistent data path.
        Assert.True(Object.FindObjectOfType<SaveStore>().ExportFile("export", "{}"));
        Assert.Equal("{}", File.ReadAllText(Path.Combine(Application.persistentDataPath, "export.save")));
    }
}
