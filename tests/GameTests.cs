/*
 * Drives a whole game scene through the engine's frame loop, as a player would. Load seeds the
 * random generator, registers and loads scene 0, then runs one frame. Every later input is
 * followed by at least one frame, whether a key press, a button method called directly or a direct
 * move of the ambulance, so the game reacts before the asserts run. The tests reach the game's
 * static singletons through properties, and every test calls Load first so it starts on a freshly
 * built board.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test loads the scene that example/ registers and plays it frame by frame, as a player would.
/// </summary>
public class GameTests
{
    /// <summary>
    /// These properties re-read the singleton on each access, so after a scene reload (see the
    /// GotoScene test) they return the new objects rather than the destroyed ones.
    /// </summary>
    static Ambulance ambulance => Ambulance.singleton;
    static Tile[,] grid => Board.singleton.grid;

    static void Load()
    {
        // A fixed seed makes the random board layout and draws repeat from run to run.
        UnityEngine.Random.InitState(7);
        Program.RegisterScene();
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        // One frame lets the loaded scene's components update once before any test reads them.
        Frames(1);
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // The fixed 0.05 s step is what the timing asserts rely on; for example, the
            // highlighter spin check expects 90 degrees per second × 0.05 = 4.5 degrees per frame.
            Engine.Frame(0.05f);
        }
    }

    static void Press(KeyCode key)
    {
        // The key is registered first and then a frame runs so that update code sees it.
        Input.Press(key);
        Frames(1);
    }

    static void Click(System.Action button)
    {
        // Button handlers are invoked directly, as a UI click would, then one frame runs.
        button();
        Frames(1);
    }

    static void Place(int x, int y)
    {
        // Sets the grid cell directly rather than queuing moves; the frame after lets the
        // ambulance react to its new cell.
        ambulance.x = x;
        ambulance.y = y;
        Frames(1);
    }

    /// <summary>
    /// No infection spreads or arrives: one stays in a corner, so the board is never clear.
    /// </summary>
    static void Calm()
    {
        VirusManager.singleton.randomInfectionRate = 0;
        foreach (Tile t in grid)
        {
            t.spreadRate = 0;
        }
        // One infected tile is kept because the virus test below shows that a board with no
        // infection gets a new one even at zero rates.
        grid[0, 0].infected = true;
    }

    /// <summary>
    /// Counts the active icons, which is the stock a display shows; five active vaccine icons means
    /// five vaccines.
    /// </summary>
    static int Shown(StorageIcon storage) => storage.icons.Count(icon => icon.activeSelf);

    [Fact]
    public void BoardSetUpCentresTheDrawnTilesAndStartsTheAmbulanceOnTheHospital()
    {
        Load();
        var names = new List<string>();
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                // The 5×5 grid is centred on the origin: index 0 maps to -2 and index 4 to +2, so
                // grid[0,4] sits at (-2,0,2).
                Assert.Equal(new Vector3(i - 2, 0, j - 2), grid[i, j].transform.position);
                Assert.Equal((i, j), (grid[i, j].xPosition, grid[i, j].yPosition));
                names.Add(grid[i, j].name);
            }
        }
        // Exactly one hospital is drawn; the "(Clone)" suffix comes from instantiating prefabs.
        Assert.Single(names, "Hospital(Clone)");
        Assert.Contains("Lab(Clone)", names);
        Assert.Contains("Pharmacy(Clone)", names);
        Assert.Equal((HospitalTile.singleton.xPosition, HospitalTile.singleton.yPosition), (ambulance.x, ambulance.y));
        Assert.Equal(HospitalTile.singleton.transform.position + ambulance.offset, ambulance.transform.position);

        // The ground is added after load, and one frame later it has set its own scale to (5,1,5).
        Ground ground = new GameObject("Ground").AddComponent<Ground>();
        Frames(1);
        Assert.Equal(new Vector3(5, 1, 5), ground.transform.localScale);
    }

    [Fact]
    public void PlanningQueuesActionsAndPreviewsThemUntilUndone()
    {
        Load();
        // From the centre, RIGHT then UP ends the plan on (3,3); the two diagnoses do not move, so
        // the trail holds the start plus one point per action, 5 in all.
        Place(2, 2);
        Press(KeyCode.RightArrow);
        Click(ambulance.NorthAction);
        Click(ambulance.DiagnoseAction);
        Click(ambulance.DiagnoseAction);
        // Twenty frames let the eased highlighter settle, so it is checked only to 0.01.
        Frames(20);

        Assert.Equal(new[] { Action.RIGHT, Action.UP, Action.DIAGNOSE, Action.DIAGNOSE }, ambulance.actionQueue);
        Assert.Equal(4, ambulance.currentActionCost);
        LineRenderer trail = ambulance.GetComponent<LineRenderer>();
        // Trail points are raised 0.1 above the ambulance's resting position on a cell.
        Vector3 planEnd = grid[3, 3].transform.position + ambulance.offset + Vector3.up * 0.1f;
        Assert.Equal(5, trail.positionCount);
        Assert.True(Vector3.Distance(planEnd, trail.GetPosition(4)) < 0.001f);
        Assert.True(Vector3.Distance(planEnd - ambulance.offset, ambulance.highlighter.position) < 0.01f);
        List<Transform> icons = ambulance.diagnoseIcons;
        // One icon is shown per queued diagnose, so the third is hidden; the icons stack 0.25
        // apart, and the first already sits 0.25 above the plan end plus iconOffset.
        Assert.Equal(new[] { true, true, false }, icons.Take(3).Select(icon => icon.gameObject.activeSelf));
        Assert.Equal(0.25f, icons[1].position.y - icons[0].position.y, 4);
        Assert.True(Vector3.Distance(planEnd + Vector3.up * 0.25f + ambulance.iconOffset, icons[0].position) < 0.001f);

        // Backspace and the Undo button each drop the last action, taking four actions to two and
        // the cost from 4 to 2.
        Press(KeyCode.Backspace);
        Click(ambulance.UndoAction);
        Assert.Equal(new[] { Action.RIGHT, Action.UP }, ambulance.actionQueue);
        Assert.Equal(2, ambulance.currentActionCost);
    }

    [Fact]
    public void PlaybackPicksUpSuppliesActsOnTheCellsAndLocksInputUntilTheEnemyTurn()
    {
        Load();
        Calm();
        // A house above the bottom row is chosen so that the cell south of it exists for the
        // ambulance to start on.
        Tile target = grid.Cast<Tile>().First(t => t.name == "House(Clone)" && t.yPosition > 0);
        Place(target.xPosition, target.yPosition - 1);
        // With every generation set to 1, one turn-over leaves a vaccine, a treatment and a cure
        // on the tile for the ambulance to collect; the tile is infected only after that turn-over
        // so the treat has something to clear.
        target.VaccineGeneration = target.TreatmentGeneration = target.CureGeneration = 1;
        target.TurnOver();
        target.infected = true;
        Click(ambulance.NorthAction);
        Click(ambulance.VaccinateAction);
        Click(ambulance.TreatAction);
        Press(KeyCode.Return);

        // After the first frame of playback the ambulance is on the target and has collected its
        // stock: vaccinations 5→6, treatments 0→1, and the cure.
        Assert.Equal((target.xPosition, target.yPosition), (ambulance.x, ambulance.y));
        Assert.Equal((6, 1, true), (ambulance.Vaccinations, ambulance.Treatments, ambulance.HasCure));
        // During playback both arrow keys and buttons are ignored, so the queue stays at 3 and the
        // turn has not advanced.
        Press(KeyCode.RightArrow);
        Click(ambulance.EastAction);
        Assert.Equal(3, ambulance.actionQueue.Count);
        Assert.Equal(0, GameManager.singleton.turnCounter);

        Frames(20);
        // Vaccinating spends one vaccine (6→5) and treating spends the single treatment and clears
        // the infection.
        Assert.Equal(ambulance.VaccinationPotency, target.vaccinated);
        Assert.False(target.infected);
        Assert.True(target.scouted);
        Assert.Equal((5, 0), (ambulance.Vaccinations, ambulance.Treatments));
        Assert.Empty(ambulance.actionQueue);
        // When playback finishes the queue is emptied, the turn counter advances and input is
        // accepted again.
        Assert.Equal(1, GameManager.singleton.turnCounter);
        Click(ambulance.EastAction);
        Assert.Single(ambulance.actionQueue);
    }

    [Fact]
    public void EnemyTurnScoresHealthyTilesThenSpreadsOnceAndRevealsTheInfection()
    {
        Load();
        VirusManager.singleton.randomInfectionRate = 0;
        foreach (Tile t in grid)
        {
            (t.spreadRate, t.infectRate, t.callRate) = (1, 1, 1);
        }
        Tile sick = grid[2, 2];
        sick.infected = true;
        // Scoring happens before spreading, so only the tiles healthy at the start of the turn
        // count; the sick tile's score is subtracted from the total.
        int healthyScore = grid.Cast<Tile>().Sum(t => t.score) - sick.score;

        // Starting execution with an empty queue still ends the turn after a frame.
        Click(ambulance.StartExecuteActions);
        Frames(1);

        Assert.Equal(1, GameManager.singleton.turnCounter);
        Assert.Equal(healthyScore, GameManager.singleton.score);
        Assert.True(sick.scouted);
        // Spread happens once per turn: the four orthogonal neighbours are infected, but they do
        // not pass it on in the same turn, giving 5 infected tiles.
        Assert.All(new[] { grid[2, 3], grid[3, 2], grid[2, 1], grid[1, 2] }, t => Assert.True(t.infected));
        Assert.Equal(5, grid.Cast<Tile>().Count(t => t.infected));
    }

    [Fact]
    public void PauseTogglesItsMenuAndGameOverForcesPauseWithTheScore()
    {
        Load();
        GameManager game = GameManager.singleton;
        // While the pause menu is open, plan buttons add nothing.
        Press(KeyCode.Escape);
        Assert.True(game.PauseMenu.gameObject.activeSelf);
        Click(ambulance.NorthAction);
        Assert.Empty(ambulance.actionQueue);
        Click(game.TogglePause);
        Assert.False(game.PauseMenu.gameObject.activeSelf);

        // A limit of 1 makes the first completed turn end the game; game over keeps the game
        // paused, and Escape then no longer brings up the pause menu.
        game.turnLimit = 1;
        Click(ambulance.StartExecuteActions);
        Frames(1);
        Assert.True(game.gameOver && game.paused);
        Press(KeyCode.Escape);
        Assert.True(game.paused);
        Assert.False(game.PauseMenu.gameObject.activeSelf);
        Assert.True(game.GameOverMenu.gameObject.activeSelf);
        Assert.True(game.score > 0);
        Assert.Equal("Your score is: " + game.score, game.scoreText.text);
        Assert.Equal(game.score.ToString(), game.scoreUIText.text);
    }

    [Fact]
    public void HudShowsPointsEasedFillGradientColourStorageAndTurn()
    {
        // Forty frames let the eased fill reach its target before the treat is queued.
        Load();
        Frames(40);
        Click(ambulance.TreatAction);
        // A treat costs 3 of the 10 points, leaving 7. The bar eases toward 0.7 over several
        // frames, and the colour is read at that fill.
        Assert.Equal("7", Program.pointsText.text);
        Assert.InRange(Program.fill.fillAmount, 0.71f, 0.99f);
        Assert.Equal(0.6, Program.fill.color.r, 3);
        Frames(40);
        Assert.Equal(0.7, Program.fill.fillAmount, 3);

        ambulance.HasCure = true;
        GameManager.singleton.turnCounter = 3;
        Frames(1);
        // The starting stock shows five vaccines and no treatments, and one cure icon once HasCure
        // is set.
        Assert.Equal((5, 0, 1), (Shown(Program.vaccineStorage), Shown(Program.treatmentStorage), Shown(Program.cureStorage)));
        Assert.Equal("3", Program.turnText.text);
    }

    [Fact]
    public void TileShowsOneStateIconByPriorityAndItsStock()
    {
        Load();
        Tile tile = grid[0, 0];
        (bool, bool, bool) Icons() => (tile.infectedVisual.gameObject.activeSelf, tile.vaccinatedVisual.gameObject.activeSelf, tile.scoutedVisual.gameObject.activeSelf);
        // Only one state icon shows at a time: scouted is lowest, vaccinated hides it, and
        // infected hides both. The infected icon needs the tile to be scouted, so unscouting an
        // infected tile hides every icon.
        tile.scouted = true;
        Frames(1);
        Assert.Equal((false, false, true), Icons());
        tile.vaccinated = 2;
        Frames(2);
        Assert.Equal((false, true, false), Icons());
        Assert.Equal(2, Shown(tile.vaccinatedVisual));
        tile.infected = true;
        Frames(1);
        Assert.Equal((true, false, false), Icons());
        tile.scouted = false;
        Frames(1);
        Assert.Equal((false, false, false), Icons());

        HospitalTile hospital = HospitalTile.singleton;
        hospital.infected = hospital.scouted = true;
        // Two turn-overs put one treatment in the hospital's stock, and the counter shows it even
        // while the hospital is infected.
        hospital.TurnOver();
        hospital.TurnOver();
        Frames(2);
        Assert.True(hospital.infectedVisual.gameObject.activeSelf);
        Assert.True(hospital.treatmentCounterVisual.gameObject.activeSelf);
        Assert.Equal(1, Shown(hospital.treatmentCounterVisual));
    }

    [Fact]
    public void GotoSceneRebuildsAFreshGameAndExitQuits()
    {
        Load();
        Tile oldTile = grid[0, 0];
        GameManager.singleton.score = 40;
        GameManager.singleton.turnCounter = 4;
        Click(() => Program.menu.GotoScene(0));
        // A destroyed object tests as false, so the old tile is confirmed destroyed by the reload.
        Assert.False(oldTile);
        Assert.True(grid[0, 0]);
        // Only the 25 tiles remain under the board after the rebuild, and the score and turn are
        // reset to zero.
        Assert.Equal(25, Board.singleton.transform.childCount);
        Assert.Equal((0, 0), (GameManager.singleton.score, GameManager.singleton.turnCounter));

        Program.menu.ExitGame();
        Assert.False(Engine.running);
    }

    [Fact]
    public void DecorationMaterialsSpinAndTheVisualChasingTheAmbulance()
    {
        Load();
        int decorated = 0;
        foreach (Tile t in grid)
        {
            // Each tile's first child is its model, which uses one of three materials. An optional
            // decoration lies flat on the tile's centre, and `decorated` counts those turned away
            // from +z.
            Transform model = t.transform.GetChild(0);
            Assert.Contains(model.GetComponent<MeshRenderer>().sharedMaterial.name, new[] { "Brick", "Stone", "Wood" });
            if (model.childCount > 0)
            {
                Transform detail = model.GetChild(0);
                Assert.Contains(detail.name, new[] { "Tree(Clone)", "Rock(Clone)", "Bench(Clone)" });
                Assert.Equal(t.transform.position, detail.position);
                Assert.Equal(0, detail.forward.y, 4);
                decorated += detail.forward.z < 0.999f ? 1 : 0;
            }
        }
        Assert.InRange(decorated, 1, 25);

        Vector3 before = ambulance.highlighter.forward;
        Frames(1);
        Vector3 after = ambulance.highlighter.forward;
        Assert.Equal(0, after.y, 4);
        // The dot product of the horizontal forwards equals cos 4.5°, one frame's turn about the
        // vertical axis.
        Assert.Equal(System.Math.Cos(90 * 0.05 * System.Math.PI / 180), before.x * after.x + before.z * after.z, 4);

        Place(2, 2);
        Click(ambulance.EastAction);
        Vector3 start = ambulance.visual.position;
        Click(ambulance.StartExecuteActions);
        // One frame into playback, the visual is halfway (0.5) toward the east cell and faces
        // east.
        Assert.True(Vector3.Distance(start + new Vector3(0.5f, 0, 0), ambulance.visual.position) < 0.001f);
        Assert.True(ambulance.visual.forward.x > 0.1f);
    }

    [Fact]
    public void TileBagTakesRequiredCopiesFirstThenDrawsTheBagWithoutReplacement()
    {
        Load();
        TileBag bag = Board.singleton.tileBag;
        // Required copies are placed first wherever they sit in the list; the frequencies then
        // give exact counts, 2 + 12 + 11 = 25 tiles. Five draws check that this holds on each
        // draw.
        Tile hospital = bag.frequencies[0].tile, pharmacy = bag.frequencies[1].tile, house = bag.frequencies[3].tile;
        bag.frequencies = new List<TileBag.TileFrequency>
        {
            new TileBag.TileFrequency { tile = house, frequency = 12 },
            new TileBag.TileFrequency { tile = hospital, requiredCount = 2 },
            new TileBag.TileFrequency { tile = pharmacy, frequency = 11 },
        };
        for (int draw = 0; draw < 5; draw++)
        {
            List<Tile> tiles = bag.generateTiles();
            Assert.Equal(new[] { hospital, hospital }, tiles.Take(2));
            Assert.Equal((12, 11), (tiles.Count(t => t == house), tiles.Count(t => t == pharmacy)));
        }
    }

    [Fact]
    public void TilesProduceOnTheirPeriodUpToTheCapScoreWhileHealthyAndHandOverOnVisit()
    {
        Load();
        // With a generation of 2, the pharmacy has nothing after one turn-over and one vaccine
        // after two. Ten more turns fill it only up to MaxVaccineStorage.
        Tile pharmacy = grid.Cast<Tile>().First(t => t.VaccineGeneration == 2);
        GameManager game = GameManager.singleton;
        (ambulance.Vaccinations, ambulance.HasCure) = (0, true);
        pharmacy.TurnOver();
        pharmacy.OnVisit();
        Assert.Equal((0, false), (ambulance.Vaccinations, ambulance.HasCure));
        pharmacy.TurnOver();
        pharmacy.OnVisit();
        Assert.Equal(1, ambulance.Vaccinations);
        for (int i = 0; i < 10; i++)
        {
            pharmacy.TurnOver();
        }
        pharmacy.OnVisit();
        Assert.Equal(1 + pharmacy.MaxVaccineStorage, ambulance.Vaccinations);

        int score = game.score;
        // An infected tile adds no score on its turn-over; a healthy one adds its own score.
        pharmacy.infected = true;
        pharmacy.TurnOver();
        Assert.Equal(score, game.score);
        pharmacy.infected = false;
        pharmacy.TurnOver();
        Assert.Equal(score + pharmacy.score, game.score);
    }

    [Fact]
    public void VirusSpendsAVaccineChargeInsteadAndAlwaysReinfectsAClearBoard()
    {
        Load();
        foreach (Tile t in grid)
        {
            (t.spreadRate, t.infectRate, t.callRate, t.infected) = (1, 1, 0, false);
        }
        VirusManager.singleton.randomInfectionRate = 0;
        // With no infection anywhere and zero random rate, the turn still infects exactly one
        // tile.
        VirusManager.singleton.TakeTurn();
        Assert.Single(grid.Cast<Tile>(), t => t.infected);

        foreach (Tile t in grid)
        {
            t.infected = false;
        }
        grid[0, 0].infected = true;
        grid[0, 1].vaccinated = 2;
        // Spreading into the vaccinated tile [0,1] spends one charge (2→1) instead of infecting
        // it; the other neighbour, [1,0], is infected, making 2 in total.
        VirusManager.singleton.TakeTurn();
        Assert.Equal((false, 1), (grid[0, 1].infected, grid[0, 1].vaccinated));
        Assert.Equal(2, grid.Cast<Tile>().Count(t => t.infected));
    }

    [Fact]
    public void PreviewUndoesAMoveOffTheBoardAndAnActionPastTheBudget()
    {
        Load();
        // From the corner, the west and down moves would leave the board, so the preview removes
        // them. Treats cost 3 each, so the fourth would pass the 10-point budget and is refused,
        // leaving 9.
        Place(0, 0);
        Click(ambulance.WestAction);
        Press(KeyCode.DownArrow);
        Assert.Empty(ambulance.actionQueue);
        for (int i = 0; i < 4; i++)
        {
            Click(ambulance.TreatAction);
        }
        Assert.Equal(3, ambulance.actionQueue.Count);
        Assert.Equal(9, ambulance.currentActionCost);
    }

    [Fact]
    public void VaccinateAndTreatWithNothingLeftStillScoutTheCell()
    {
        Load();
        Calm();
        Place(2, 2);
        (ambulance.Vaccinations, ambulance.Treatments) = (0, 0);
        grid[2, 3].infected = true;
        Click(ambulance.VaccinateAction);
        Click(ambulance.NorthAction);
        Click(ambulance.TreatAction);
        Click(ambulance.StartExecuteActions);
        Frames(20);
        Assert.Equal((true, 0), (grid[2, 2].scouted, grid[2, 2].vaccinated));
        Assert.Equal((true, true), (grid[2, 3].scouted, grid[2, 3].infected));
    }
}
