/*
 * Drives the whole game through text commands: clicks on labelled controls, pointing at plots,
 * keys, mouse presses, axis values and frame steps. After each job a player can do, it checks
 * scene, interface, spending and grid state. Each test starts from Play.Menu or Play.District, so
 * it gets a fresh persistent data folder and an empty Problems list. Tests that end with
 * Assert.Empty(Play.Problems) fail on any error or exception logged along the way. Plots are
 * addressed as (line, row) through Play.Plot, while District._grid is indexed by row and then
 * _tileInfos by line.
 */
using System.IO;
using System.Linq;
using SwissArmyKnife;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

/// <summary>One test a job of the game, played through the start program's commands.</summary>
public class JobTests
{
    [Fact]
    public void MenuToursStartsErasAndQuits()
    {
        Game game = Play.Menu();
        Transform camera = Camera.main.transform;
        // Only the y angle is compared, so any turn of the menu camera over ten frames passes.
        float before = camera.localEulerAngles.y;
        game.Do("frames 10");
        Assert.NotEqual(before, camera.localEulerAngles.y);
        Assert.Contains("Les Trente Glorieuses", game.Show());
        Assert.DoesNotContain("Le quartier durable", game.Show());

        // Commencer opens the 1850 district without choosing an era first.
        game.Do("click Commencer");
        Assert.Equal("Quartier 1850", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

        game.Do("click Menu", "click Era 1950");
        // Right after an era is chosen the Vortex effect is on. Twenty frames later the 1950 scene
        // is active and the effect is off, with a positive angle left on it.
        Assert.True(Camera.main.GetComponent<Vortex>().enabled);
        game.Do("frames 20");
        Assert.Equal("Quartier 1950", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Vortex swirl = Camera.main.GetComponent<Vortex>();
        Assert.True(!swirl.enabled && swirl.angle > 0);
        // The hospital at (5, 7) shows that the grid of the new era, not the old one, was loaded.
        Assert.Equal("B_HOSPITAL", Play.Id(5, 7));

        game.Do("click Menu", "click Quitter");
        // Quitting is observed only through game.Quit.
        Assert.True(game.Quit);
    }

    [Fact]
    public void DistrictLoadsItsGridSettingsAndPanels()
    {
        Game game = Play.District();

        // District() defaults to 1850. These ids, the budget, the H_SOCIAL price, the low-standing
        // tenant factor and the tenant line all come from that loaded district and its settings.
        Assert.Equal("B_SCHOOL", Play.Id(3, 3));
        Assert.Equal("T_EMPTY", Play.Id(3, 5));
        Assert.Equal("R_STREET", Play.Id(1, 2));
        // (0, 0) has no Block at all, unlike empty terrain such as (3, 5), which holds T_EMPTY.
        Assert.Null(Play.Plot(0, 0));
        Assert.Equal("3000", Play.Text("Budget"));
        Assert.Equal(30, Tileshop.Instance.GetModule("H_SOCIAL")._price);
        Assert.Equal(12f, HeatmapManager.Instance.GetFactor(HeatmapType.PotentialTenantsLowStanding));
        Assert.Equal("Habitants : 21 / 48 lits", Play.Text("Tenants"));

        game.Do("click Bâtiments", "click Cartes");
        Assert.True(game.Shown("Centre sportif"));
        // The noise button is found by its heatmap type rather than its label. Its ecology and
        // social icons are shown and its economy icon is hidden.
        UIMapButton noise = GameObject.FindObjectsOfType<UIMapButton>().First(b => b._heatmapType == HeatmapType.Noise);
        Assert.True(noise._iconEcology.gameObject.activeSelf);
        Assert.False(noise._iconEconomy.gameObject.activeSelf);
        Assert.True(noise._iconSocial.gameObject.activeSelf);
        Assert.Empty(Play.Problems);
    }

    [Fact]
    public void BuildingPaysForItsConstructionOnItsPlot()
    {
        Game game = Play.District();
        game.Do("click Bâtiments", "click Immeuble de logements", "point 3 3");
        // (3, 3) holds the school, so pointing a new building there raises the illegal sign before
        // anything is placed.
        Assert.True(Play.Plot(3, 3)._illegalSign.activeSelf);

        // After Space and a mouse press the housing at (3, 5) is only an AlmostReal preview. It
        // already shows its cost, 230, but nothing is spent yet.
        game.Do("point 3 5", "key Space", "mouse");
        Assert.Equal(Visibility.AlmostReal, Play.Plot(3, 5).Construction.Visibility);
        Assert.Equal("230", Play.Text("ConstructionCost"));

        // Construire is the step that pays. The 230 becomes the total spent, the Cost label and
        // the plot's SpentCash, and the construction turns Real at 90° around y.
        game.Do("click Construire");
        Assert.Equal(230, Play.Spent);
        Assert.Equal("230", Play.Text("Cost"));
        Construction built = Play.Plot(3, 5).Construction;
        Assert.Equal("B_HOUSING", built._id);
        Assert.Equal(Visibility.Real, built.Visibility);
        Assert.Equal(90f, built.transform.eulerAngles.y, 1);
        Assert.Equal(230, Play.Plot(3, 5).SpentCash);
        Assert.Empty(Play.Problems);
    }

    [Fact]
    public void RoadIsPaidAndRebuildsTheCrossroadsOnBothEnds()
    {
        Game game = Play.District();
        game.Do("click Routes", "click Rue", "point 8 11", "mouse");

        Assert.Equal("R_STREET", Play.Id(8, 11));
        Assert.Equal(45, Play.Spent);
        Assert.Equal("X_Cross_Street", global::District.Instance._grid[10]._tileInfos[8]._prefab.name);
        Assert.Equal("X_T_Street", global::District.Instance._grid[12]._tileInfos[8]._prefab.name);

        // An avenue over the existing street at (1, 2) is refused: the street stays, the forbidden
        // image shows and spending stays at 45.
        game.Do("click Avenue", "point 1 2", "mouse");
        Assert.Equal("R_STREET", Play.Id(1, 2));
        Assert.Contains("image Forbidden forbidden", game.Show());
        Assert.Equal(45, Play.Spent);
        Assert.Empty(Play.Problems);
    }

    [Fact]
    public void BulldozerDeletesARoadAndRebuildsTheCrossroads()
    {
        Game game = Play.District();
        game.Do("click Routes", "click Bulldozer", "point 1 4", "mouse", "frames 1");

        Assert.Null(Play.Id(1, 4));
        Assert.Equal("X_Straight_Street", global::District.Instance._grid[4]._tileInfos[0]._prefab.name);
        Assert.Equal("X_T_Street", global::District.Instance._grid[4]._tileInfos[2]._prefab.name);
        Assert.Empty(Play.Problems);
    }

    [Fact]
    public void ModifyingPaysOnlyForTheModulesChanged()
    {
        Game game = Play.District();
        // Choice 3 on module 1 turns the preset into a custom variant. Its cost, 180, is 3 × 60:
        // the first three slots become H_HIGH, whose price the tooltip test shows as 60. The slots
        // left unchanged cost nothing.
        game.Do("click Info@1,1", "click Modifier", "click Module 1", "click Choix 3");
        Assert.Equal("Variante personnalisée", Play.Text("VariantName"));
        Assert.Equal("180", Play.Text("ModificationCost"));

        game.Do("click Valider");
        Assert.Equal(180, Play.Spent);
        Assert.Equal(new[] { "H_HIGH", "H_HIGH", "H_HIGH", "H_MEDIUM", "H_MEDIUM", "H_MEDIUM" }, Play.Plot(1, 1).Construction.ModulesPerSlot.Select(m => m._id));
        Assert.Empty(Play.Problems);
    }

    [Fact]
    public void DemolishingWarnsThenPaysAndLeavesEmptyTerrain()
    {
        Game game = Play.District();
        // Détruire only shows the Démolir confirmation. Confirming pays 50, and one frame later
        // the plot holds empty terrain.
        game.Do("click Info@1,1", "click Détruire");
        Assert.True(game.Shown("Démolir"));

        game.Do("click Démolir", "frames 1");
        Assert.Equal(50, Play.Spent);
        Assert.Equal("T_EMPTY", Play.Id(1, 1));
        Assert.Empty(Play.Problems);
    }

    [Fact]
    public void CopiedModulesArePastedOnAConstructionOfTheSameType()
    {
        // In the 1950 district, (1, 1) and (1, 3) are constructions of the same type, which
        // pasting needs. The total, 3 × 30 + 3 × 40 = 210, fits three slots at 30 and three at 40.
        Game game = Play.District(1950);
        game.Do("click Info@1,1", "click Copier", "click Fermer la bulle", "click Info@1,3", "click Modifier", "click Coller", "click Valider");

        Assert.Equal(Play.Plot(1, 1).Construction.ModulesPerSlot, Play.Plot(1, 3).Construction.ModulesPerSlot);
        Assert.Contains(Play.Plot(1, 3).Construction.ModulesAndBoni, m => m._id == "H_SOCIAL");
        Assert.Equal(3 * 30 + 3 * 40, Play.Spent);
        Assert.Empty(Play.Problems);
    }

    [Fact]
    public void NetworkConnectionsArePaidAndConnectPlotsFromTheEntry()
    {
        Game game = Play.District();
        game.Do("click Équipements");
        // The water network is already selected when Équipements opens.
        Assert.True(game.Find("Réseau Eau").GetComponent<Toggle>().isOn);
        // Two connection clicks cost 6 in all and reach the blocks at (9, 1) and (11, 1) from the
        // entry, but not (7, 1). IsBlockConnected takes its coordinates in the reverse order of
        // Play.Plot, so block (9, 1) is Plot(1, 9), whose background takes the water colour.
        game.Do("point 0 11", "mouse", "point 1 10", "mouse");

        UndergroundNetwork water = global::District.Instance._undergroundnetworksbyType[(int)UndergroundNetworkType.Water];
        Assert.Equal(6, Play.Spent);
        Assert.True(water.IsBlockConnected(9, 1));
        Assert.True(water.IsBlockConnected(11, 1));
        Assert.False(water.IsBlockConnected(7, 1));
        Assert.Equal(water._color.b, Play.Plot(1, 9)._heatMapBackground.color.b);
        // Switching to the bulldozer hides the network panel and unticks Équipements.
        game.Do("click Routes", "click Bulldozer");
        Assert.False(game.Shown("Réseau Eau") || game.Find("Équipements").GetComponent<Toggle>().isOn);
        Assert.Empty(Play.Problems);
    }

    [Fact]
    public void HeatmapsShowLettersColoursSignsAndCosts()
    {
        Game game = Play.District();
        // On the noise map, (1, 11) grades A on a full green background and the street plot (1, 2)
        // grades D. Road signs stay hidden and the camera's Grayscale effect turns on.
        game.Do("click Cartes", "click Carte Bruit");
        Block plot = Play.Plot(1, 11);
        Assert.Equal("A", plot._heatMapLetter.text);
        Assert.Equal(1f, plot._heatMapBackground.color.g);
        Assert.Equal("D", Play.Plot(1, 2)._heatMapLetter.text);
        Assert.False(HeatmapManager.Instance._roadSigns.activeSelf);
        Assert.True(Camera.main.GetComponent<Grayscale>().enabled);

        game.Do("click Daltonien");
        // In Daltonien mode the background's red is read from pixel (7, 0) of the plot's
        // _heatMapGradient.
        Assert.Equal(plot._heatMapGradient.GetPixel(7, 0).r, plot._heatMapBackground.color.r);
        game.Do("click Daltonien", "click Carte Voiture");
        // The car map is the one that shows the road signs.
        Assert.True(HeatmapManager.Instance._roadSigns.activeSelf);
        game.Do("click Cartes visibles");
        // Cartes visibles toggles the plot backgrounds, and the next steps show how it interacts
        // with Daltonien on the social housing map. (1, 3) stays hidden throughout, while (1, 1)
        // reappears with Daltonien and hides again when both toggles are flipped back.
        Assert.False(plot._heatMapBackground.gameObject.activeSelf);
        game.Do("click Carte Logement social", "click Cartes visibles");
        Assert.False(Play.Plot(1, 3)._heatMapBackground.gameObject.activeSelf);
        game.Do("click Daltonien");
        Assert.True(Play.Plot(1, 1)._heatMapBackground.gameObject.activeSelf);
        Assert.False(Play.Plot(1, 3)._heatMapBackground.gameObject.activeSelf);
        game.Do("click Cartes visibles", "click Daltonien");
        Assert.False(Play.Plot(1, 1)._heatMapBackground.gameObject.activeSelf);
        Assert.Empty(Play.Problems);
    }

    [Fact]
    public void InfoPanelFollowsEveryChange()
    {
        Game game = Play.District();
        // The district starts at 50 % public housing in black. Replacing the first three slots of
        // (1, 1) with H_HIGH drops it to 0 % in red, brings the beds from 48 to 42 and triggers an
        // info panel arrow animation.
        Assert.Equal("Logement social : 50 %", Play.Text("PublicHousing"));
        Assert.Equal(Color.black, Play.Label("PublicHousing").color);

        game.Do("click Info@1,1", "click Modifier", "click Module 1", "click Choix 3", "click Valider");
        Assert.Contains("0 %", Play.Text("PublicHousing"));
        Assert.Equal(Color.red, Play.Label("PublicHousing").color);
        Assert.Contains("42 lits", Play.Text("Tenants"));
        Assert.NotNull(InfoPanel.Instance._arrowAnimators[0].lastTrigger);
        Assert.Empty(Play.Problems);
    }

    [Fact]
    public void SavedDistrictIsListedAndLoadedBack()
    {
        Game game = Play.District();
        // A blank Quartier_vide.save in the fresh saves folder is listed as vide. Opening it must
        // log an error naming the file as empty.
        string folder = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Sauvegardes")).FullName;
        File.WriteAllText(Path.Combine(folder, "Quartier_vide.save"), "");
        // One chain of commands modifies (1, 1), builds the second park variant on (3, 5),
        // bulldozes the road at (1, 4) and connects water before saving. The reload below then
        // checks each kind of change.
        game.Do("click Info@1,1", "click Modifier", "click Module 1", "click Choix 3", "click Valider",
            "click Bâtiments", "click Parc", "point 3 5", "mouse", "click Variante suivante", "click Construire",
            "click Routes", "click Bulldozer", "point 1 4", "mouse",
            "click Équipements", "click Réseau Eau", "point 0 11", "mouse", "point 1 10", "mouse", "click Sauvegarder");
        Assert.Contains("Quartier sauvegardé", game.Show());
        // The new save is the only name besides vide, whatever name the game gave it.
        string name = Saves.AllNames.Single(n => n != "vide");
        int parkCash = Play.Plot(3, 5).SpentCash;

        game.Do("click Menu", "frames 20", "click Commencer", "frames 20", "click Ouvrir", "click vide", "frames 20");
        Assert.Contains(Play.Problems, p => p.Contains("Quartier_vide.save\" is empty"));
        // The expected empty-file error is cleared so the final Assert.Empty judges only the real
        // load.
        Play.Problems.Clear();
        game.Do("click " + name, "frames 100");

        Construction loaded = Play.Plot(1, 1).Construction;
        Assert.Equal("B_HOUSING", loaded._id);
        Assert.Equal("H_HIGH", loaded.ModulesPerSlot[0]._id);
        Assert.True(loaded.IsCustomized);
        Construction park = Play.Plot(3, 5).Construction;
        Assert.Equal(park._variants[1]._modulesPerSlot, park.ModulesPerSlot);
        Assert.Null(Play.Id(1, 4));
        Assert.Equal("X_Straight_Street", global::District.Instance._grid[4]._tileInfos[0]._prefab.name);
        Assert.True(global::District.Instance._undergroundnetworksbyType[(int)UndergroundNetworkType.Water].IsBlockConnected(9, 1));
        // Spending comes back from the save: 180 for the modification plus whatever the park cost,
        // and (1, 1) keeps its own 180.
        Assert.Equal(180 + parkCash, Play.Spent);
        Assert.Equal(180, Play.Plot(1, 1).SpentCash);
        Assert.False(SavePanel.Instance.gameObject.activeSelf);
        Assert.Empty(Play.Problems);
    }

    [Fact]
    public void ScreenshotIsANumberedPngUnderThePersistentDataPath()
    {
        Game game = Play.District();
        // The frame step lets the capture be written before the file is read.
        game.Do("click Photo", "frames 1");

        string file = Path.Combine(Application.persistentDataPath, "Screenshots", "Screenshot_001.png");
        StbImageSharp.ImageResult image = StbImageSharp.ImageResult.FromMemory(File.ReadAllBytes(file));
        Assert.Equal(Screen.width, image.Width);
        // The first file is numbered 001 and the stored counter now holds 2, the number of the
        // next shot.
        Assert.Equal(2, PlayerPrefs.GetInt("ScreenshotNumber"));
    }

    [Fact]
    public void CameraRotatesScrollsZoomsAndFollowsASelection()
    {
        Game game = Play.District();
        CameraControl control = CameraControl.Instance;
        Transform vertical = control._verticalCameraPivot.transform;
        // Holding the rotate button for ten frames turns the vertical pivot, and Recentrer brings
        // it back to 0 within twenty frames.
        game.Do("press Tourner à gauche", "frames 10", "release");
        Assert.NotEqual(0f, vertical.localEulerAngles.y);
        game.Do("click Recentrer", "frames 20");
        Assert.Equal(0f, vertical.localEulerAngles.y, 1);

        Vector3 pivot = control._cameraPivot.transform.position;
        // A horizontal drag of 100 from (5, 7) moves the camera pivot toward smaller x.
        game.Do("point 5 7", "drag 100 0");
        Assert.True(control._cameraPivot.transform.position.x < pivot.x);

        float zoom = control._camera.transform.localPosition.z;
        // One scroll step moves the camera 4 forward along its local z. The child camera keeps the
        // same field of view as the main one.
        game.Do("axis Mouse ScrollWheel 1", "axis Mouse ScrollWheel 0");
        Assert.Equal(zoom + 4f, control._camera.transform.localPosition.z, 3);
        Assert.Equal(control._camera.fieldOfView, control._camera.transform.GetChild(0).GetComponent<Camera>().fieldOfView);

        // Selecting (9, 11) moves the camera control to the construction's popup anchor within
        // thirty frames, compared in whole units. CopyLocalPosition mirrors the pivot's local
        // position.
        game.Do("click Info@9,11", "frames 30");
        Vector3 target = Play.Plot(9, 11).Construction._popupAnchor.transform.position;
        Assert.Equal(target.x, control.transform.position.x, 0);
        Assert.Equal(control._cameraPivot.transform.localPosition, Object.FindObjectOfType<CopyLocalPosition>().transform.localPosition);
    }

    [Fact]
    public void PedestrianCameraShowsAndMovesWithinItsLimits()
    {
        Game game = Play.District();
        // No VRCamera exists until Piéton is clicked.
        Assert.Null(Object.FindObjectOfType<VRCamera>());

        // Pushing forward for 400 frames leaves the rig exactly 10 units from the origin on the
        // ground plane, so the walk is bounded at that distance.
        game.Do("click Piéton", "axis Vertical 1", "frames 400", "axis Vertical 0");
        GameObject rig = Object.FindObjectOfType<VRCamera>().gameObject;
        Vector3 flat = rig.transform.position;
        flat.y = 0;
        Assert.Equal(10f, flat.magnitude, 2);

        // Vue piéton and Fermer la vue replace each other. Leaving Piéton removes the close button
        // as well.
        game.Do("click Vue piéton");
        Assert.True(game.Shown("Fermer la vue"));
        game.Do("click Fermer la vue");
        Assert.True(game.Shown("Vue piéton"));
        game.Do("click Vue piéton", "click Piéton");
        Assert.False(game.Shown("Fermer la vue"));
    }
}

public class SceneLifeAndToolkitTests
{
    [Fact]
    public void LampsFlickerLightsFaceTheirWayBubblesFaceTheCameraAndRingsLayOut()
    {
        Game game = Play.District(1950);
        Light lamp = Object.FindObjectOfType<FlickeringPointLight>().GetComponent<Light>();
        // Ten frames give at least two different intensities, each within 70 % to 130 % of 2.
        var intensities = Enumerable.Range(0, 10).Select(i => { game.Frame(); return lamp.intensity; }).ToList();
        Assert.True(intensities.Distinct().Count() > 1);
        Assert.All(intensities, i => Assert.InRange(i, 2f * 0.7f, 2f * 1.3f));
        // A new lamp at the root starts at the origin and has drifted between 0.0001 and 0.1 from
        // it after ten frames.
        Transform rootLamp = new GameObject("Lamp at the root", typeof(Light), typeof(FlickeringPointLight)).transform;
        game.Do("frames 10");
        Assert.InRange(rootLamp.position.magnitude, 0.0001f, 0.1f);
        TrafficLight[] lights = Object.FindObjectsOfType<TrafficLight>();
        Assert.True(lights[0]._redLight.enabled && !lights[0]._greenLight.enabled);
        Assert.True(lights[1]._greenLight.enabled && !lights[1]._redLight.enabled);

        game.Do("click Info@1,1", "frames 60");
        Transform bubble = Play.Plot(1, 1).Construction.GetComponentInChildren<UIBuildingBubble>().transform;
        // The bubble is turned like the camera and scaled by 0.0008 per unit of distance to it, so
        // its on-screen size does not depend on distance.
        Assert.True(Quaternion.Dot(bubble.rotation, Camera.main.transform.rotation) > 0.999f);
        Assert.Equal(0.0008f * (bubble.position - Camera.main.transform.position).magnitude, bubble.localScale.x, 3);
        Transform ring = bubble.FindChild("Content").FindChild("Modules");
        // The six module buttons sit on a ring of radius 60. The group's preferred width adds 25
        // on each side: 2 × (60 + 25) = 170.
        Assert.All(Enumerable.Range(0, 6), i => Assert.Equal(60f, ((RectTransform)ring.GetChild(i)).anchoredPosition.magnitude, 2));
        Assert.Equal(2 * (60f + 25f), ring.GetComponent<CircleLayoutGroup>().preferredWidth, 2);

        // In the bonus disk the first button is centred and the other seven sit at 30 / sin(π/7) ≈
        // 69.1. At that radius, neighbours on a ring of seven are 2 × r × sin(π/7) = 60 apart.
        game.Do("click Modifier", "click Aucun bonus");
        Transform disk = bubble.FindChild("Content").FindChild("Bonus").FindChild("BonusChoice");
        var radii = Enumerable.Range(0, 8).Select(i => ((RectTransform)disk.GetChild(i)).anchoredPosition.magnitude).ToList();
        Assert.Equal(0f, radii[0], 2);
        Assert.All(radii.Skip(1), r => Assert.Equal(30f / Mathf.Sin(Mathf.PI / 7), r, 2));
    }

    [Fact]
    public void TooltipsCursorsColourBoxesAndDynamicTexts()
    {
        Game game = Play.District();
        // Hovering choice 3 of slot 4 shows the high-standing name and its price, 60. Pointing at
        // a plot then hides the tooltip.
        game.Do("click Info@1,1", "click Modifier", "click Module 4", "hover Choix 3");
        Assert.Equal("Logement haut de gamme", Play.Text("TooltipText"));
        Assert.Equal("60", Play.Text("CoinsText"));
        game.Do("point 5 5");
        Assert.Null(TooltipCanvasShown());

        // The build cursor shows over a building button, and hovering the Bâtiments tab brings
        // back the default cursor, null.
        game.Do("click Bâtiments", "hover Parc");
        Assert.Equal("cursor_build", Cursor.texture.name);
        game.Do("hover Bâtiments");
        Assert.Null(Cursor.texture);

        ColorPickerGroup picker = Object.FindObjectOfType<ColorPickerGroup>();
        // Every ColorBox under a ColorPickerGroup follows the group's colour, including after it
        // is set to red.
        Assert.All(picker.GetComponentsInChildren<ColorBox>(), box => Assert.Equal(picker.color, box.GetComponent<Image>().color));
        picker.color = Color.red;
        Assert.All(picker.GetComponentsInChildren<ColorBox>(), box => Assert.Equal(Color.red, box.GetComponent<Image>().color));

        game.Do("click Module 4", "click Choix 3", "click Valider");
        // After Valider the copy cost is 180, 3 × 60 for the three slots changed, and no tooltip
        // remains.
        Assert.Equal("180", Play.Text("CostCopy"));
        Assert.Null(TooltipCanvasShown());
    }

    /// <summary>
    /// Returns the tooltip's text only while its panel is active, so null means no tooltip is
    /// showing.
    /// </summary>
    static string TooltipCanvasShown()
    {
        return TooltipCanvas.Instance._panel.activeSelf ? TooltipCanvas.Instance._text.text : null;
    }

    [Fact]
    public void AuthoringToolsMadeTheVariantsNetworksAndTiles()
    {
        Game game = Play.District();
        // The first building prefab keeps no Model child of its own. Its second variant holds the
        // model, a ghost on the Ghosts layer using the prefab's ghost material, and a phantom.
        Construction housing = Tileshop.Instance._buildingPrefabs[0];
        Assert.Null(housing.transform.FindChild("Model"));
        Assert.Equal(2, housing._variants.Length);
        VariantModel second = housing._variants[1]._variantModel;
        Assert.Equal("Model", second._model.name);
        Assert.Equal(LayerMask.NameToLayer("Ghosts"), second._ghost.GetComponentsInChildren<MeshRenderer>(true)[0].gameObject.layer);
        Assert.Equal(housing._ghostMaterial, second._ghost.transform.GetChild(1).GetComponent<MeshRenderer>().material);
        Assert.NotNull(second._phantom);

        UndergroundNetwork network = global::District.Instance._undergroundnetworksbyType[0];
        // Water network 0 has 82 connections and 48 nodes set. A connection instance added under
        // it by hand is destroyed by CleanUp, and Unity's == reports the destroyed object as null.
        Assert.Equal(82, network._connections.Count(c => c != null));
        Assert.Equal(48, network._nodes.Count(n => n != null));
        var stray = Object.Instantiate(network._connectionPrefab);
        stray.transform.SetParent(network.transform);
        network.CleanUp();
        Assert.True(stray == null);

        // TileInfo.Get(2, 1) is turned 90° and its instance stands at GridPosition(1, 2), with the
        // two arguments in the other order. TileInfo (1, 2) is not turned.
        TileInfo vertical = TileInfo.Get(2, 1);
        Assert.Equal(90, vertical._rotation);
        Assert.Equal(global::District.Instance.GridPosition(1, 2), vertical._instance.transform.position);
        Assert.Equal(0, TileInfo.Get(1, 2)._rotation);
    }
}
