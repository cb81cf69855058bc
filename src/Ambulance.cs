/*
 * Drives the player's ambulance. Moves and medical actions come from buttons or arrow keys and are
 * queued, and the planned route is drawn each frame as a line with stacked action icons.
 * DrawActions drops the newest queued action when the route would leave the board or the total
 * cost would exceed maxActionCost. ExecuteActions replays a copy of the queue one step every
 * actionSpeed seconds while locked blocks input. Each step changes x and y, collects supplies from
 * visited tiles and sets tile flags. At the end it clears the queue and calls
 * GameManager.EnemyTurn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// UP and DOWN change the grid y, which is world z. LEFT and RIGHT change the grid x.
/// </summary>
public enum Action
{
    UP, DOWN, LEFT, RIGHT, DIAGNOSE, TREAT, VACCINATE
}
public class Ambulance : MonoBehaviour
{
    public static Ambulance singleton;

    LineRenderer trail;

    public Transform visual;
    public Transform highlighter;

    public int x;
    public int y;

    /// <summary>
    /// This is the planned end cell in grid coordinates, with x stored in .x and y stored in .z.
    /// </summary>
    public Vector3 actionDestination;
    public Vector3 destinationPosition;
    public Vector3 offset;

    public List<Action> actionQueue;

    public int VaccinationPotency = 3;
    public int Vaccinations = 5;
    public int Treatments = 0;
    public bool HasCure = false;

    /// <summary>
    /// The cost of each action is counted against maxActionCost. For example, UP, UP, TREAT costs
    /// 1+1+3 = 5 of 10.
    /// </summary>
    public Dictionary<Action, int> actionCosts = new Dictionary<Action, int>
    {
        { Action.UP,1},
        { Action.DOWN,1},
        { Action.LEFT,1},
        { Action.RIGHT,1},
        { Action.DIAGNOSE,1 },
        { Action.TREAT,3 },
        { Action.VACCINATE,2 },
    };
    public float actionSpeed;
    public int maxActionCost = 10;
    /// <summary>
    /// This is the total cost of the queue as computed by the last completed DrawActions.
    /// ActionPointUI reads it.
    /// </summary>
    public int currentActionCost = 0;

    public Vector3 iconOffset;
    public List<Transform> innoculateIcons;
    public List<Transform> diagnoseIcons;
    public List<Transform> treatIcons;

    /// <summary>
    /// True while ExecuteActions plays back. It stops queuing, keyboard input and route drawing.
    /// </summary>
    bool locked = false;

    // Start is called before the first frame update
    void Start()
    {
        singleton = this;
        actionQueue = new List<Action>();
        trail = GetComponent<LineRenderer>();

        // The ambulance starts on the hospital tile's cell when one exists. Otherwise x and y keep
        // their serialized values.
        if (HospitalTile.singleton)
        {
            x = HospitalTile.singleton.xPosition;
            y = HospitalTile.singleton.yPosition;
        }
    }

    public void NorthAction()
    {
        QueueAction(Action.UP);
    }
    public void SouthAction()
    {
        QueueAction(Action.DOWN);
    }
    public void EastAction()
    {
        QueueAction(Action.RIGHT);
    }
    public void WestAction()
    {
        QueueAction(Action.LEFT);
    }
    public void DiagnoseAction()
    {
        QueueAction(Action.DIAGNOSE);
    }
    public void VaccinateAction()
    {
        QueueAction(Action.VACCINATE);
    }
    public void TreatAction()
    {
        QueueAction(Action.TREAT);
    }
    public void UndoAction()
    {
        // Does nothing on an empty queue. Otherwise it removes only the most recent action.
        if(actionQueue.Count > 0)
        {
        actionQueue.RemoveAt(actionQueue.Count - 1);
        }
    }

    public void StartExecuteActions()
    {
        StartCoroutine(ExecuteActions());
    }

    /// <summary>
    /// No cost or bounds check happens here. DrawActions trims an invalid addition on the next idle
    /// frame.
    /// </summary>
    public void QueueAction(Action a)
    {
        if (GameManager.singleton.paused)
        {
            return;
        }
        if (!locked)
        {

            actionQueue.Add(a);
        }
    }


    // Update is called once per frame
    void Update()
    {
        // While paused the whole Update is skipped, so input, the route preview and the position
        // sync all freeze.
        if (GameManager.singleton.paused)
        {
            return;
        }
        if (!locked)
        {

            // While idle the visual snaps to the ambulance. During playback it is left where it
            // is.
            visual.position = transform.position;
        }


        if (!locked)
        {
            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                QueueAction(Action.RIGHT);
            }
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                QueueAction(Action.LEFT);
            }
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                QueueAction(Action.UP);
            }
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                QueueAction(Action.DOWN);
            }
            if (Input.GetKeyDown(KeyCode.Backspace))
            {
                UndoAction();
            }

            if (Input.GetKeyDown(KeyCode.Return))
            {
                // ExecuteActions checks locked itself, so a second start during playback does
                // nothing.
                StartCoroutine(ExecuteActions());
            }

            DrawActions();
        }

        // Out-of-range coordinates are clamped into the grid, and positioning waits until the next
        // frame.
        if(Board.singleton == null || x < 0 || y < 0 || x >= Board.singleton.xSize || y >= Board.singleton.ySize)
        {
            x = Mathf.Clamp(x, 0, Board.singleton.xSize - 1);
            y = Mathf.Clamp(y, 0, Board.singleton.ySize - 1);
            return;
        }

        // The ambulance sits on its tile's world position plus offset.
        transform.position = Board.singleton.grid[x, y].transform.position + offset;

    }

    /// <summary>
    /// Simulates the queue from the current cell, adding up cost, moving a virtual position one
    /// world unit per move and placing an icon for each non-move action. It fills the line
    /// renderer, eases the highlighter toward the end point and stores the total cost.
    /// </summary>
    void DrawActions()
    {
        int actionCost = 0;

        List<Vector3> points = new List<Vector3>();
        actionDestination = new Vector3(x, 0, y);
        // The line is raised 0.1 above the tile.
        Vector3 currentPos = transform.position + Vector3.up*0.1f;

        points.Add(currentPos);

        // All icons are hidden first, and the loop below re-shows only those used by the current
        // queue.
        for (int i = 0; i < innoculateIcons.Count; i++)
        {
            innoculateIcons[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < diagnoseIcons.Count; i++)
        {
            diagnoseIcons[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < treatIcons.Count; i++)
        {
            treatIcons[i].gameObject.SetActive(false);
        }


        int treatI = 0;
        int diagI = 0;
        int injI = 0;

        // Several actions on the same cell stack their icons. For example, DIAGNOSE then TREAT
        // place icons at heights 0.25 and 0.5. Any move resets the height to 0.
        float accumulatedHeight = 0;

        for (int i = 0; i < actionQueue.Count; i++) {

            actionCost += actionCosts[actionQueue[i]];

            switch (actionQueue[i])
            {
                case Action.DOWN:
                    currentPos.z -= 1;
                    actionDestination.z -= 1;
                    accumulatedHeight = 0;
                    break;
                case Action.LEFT:
                    currentPos.x -= 1;
                    actionDestination.x -= 1;
                    accumulatedHeight = 0;
                    break;
                case Action.UP:
                    currentPos.z += 1;
                    actionDestination.z += 1;
                    accumulatedHeight = 0;
                    break;
                case Action.RIGHT:
                    currentPos.x += 1;
                    actionDestination.x += 1;
                    accumulatedHeight = 0;
                    break;
                case Action.DIAGNOSE:
                    // Icons of each kind are taken in queue order, one list entry for each queued
                    // action of that kind.
                    Transform diagIcon =diagnoseIcons[diagI];
                    accumulatedHeight += 0.25f;
                    diagIcon.gameObject.SetActive(true);
                    diagIcon.position = currentPos + accumulatedHeight* Vector3.up + iconOffset;
                    diagI++;
                    break;
                case Action.VACCINATE:
                    Transform injIcon = innoculateIcons[injI];
                    accumulatedHeight += 0.25f;
                    injIcon.gameObject.SetActive(true);
                    injIcon.position = currentPos + accumulatedHeight * Vector3.up + iconOffset;
                    injI++;
                    break;
                case Action.TREAT:
                    Transform treatIcon = treatIcons[treatI];
                    accumulatedHeight += 0.25f;
                    treatIcon.gameObject.SetActive(true);
                    treatIcon.position = currentPos + accumulatedHeight * Vector3.up + iconOffset;
                    treatI++;
                    break;
            }

            //Undo
            if(Board.singleton == null || actionDestination.x < 0 || actionDestination.z < 0 || actionDestination.x >= Board.singleton.xSize || actionDestination.z >= Board.singleton.ySize || actionCost > maxActionCost)
            {
                // The return skips the trail, highlighter and cost updates, so the previous
                // frame's drawing stays and the next frame redraws the shortened queue. For
                // example, with 9 points used, adding TREAT makes 12 > 10, so TREAT is removed.
                UndoAction();
                return;
            }


            // Non-move actions also add a point, at the same position as the previous one.
            points.Add(currentPos);

        }

        // The highlighter eases toward the planned end, with offset removed.
        highlighter.position = Vector3.Lerp(highlighter.position, currentPos - offset, Time.deltaTime * 10);

        trail.positionCount = points.Count;
        trail.SetPositions(points.ToArray());

        currentActionCost = actionCost;
    }

    /// <summary>
    /// Playback runs over a copy of the queue, so changes to actionQueue during playback do not
    /// alter the steps being run.
    /// </summary>
    public IEnumerator ExecuteActions()
    {
        if (!locked)
        {

            locked = true;
            List<Action> actions = new List<Action>(actionQueue);
            for (int i = 0; i < actions.Count; i++)
            {
                switch (actions[i])
                {
                    case Action.DOWN:
                        y -= 1;
                        // Entering a tile collects its stored supplies into the ambulance.
                        Board.singleton.grid[x, y].OnVisit();
                        break;
                    case Action.LEFT:
                        x -= 1;
                        Board.singleton.grid[x, y].OnVisit();
                        break;
                    case Action.UP:
                        y += 1;
                        Board.singleton.grid[x, y].OnVisit();
                        break;
                    case Action.RIGHT:
                        x += 1;
                        Board.singleton.grid[x, y].OnVisit();
                        break;
                    case Action.DIAGNOSE:
                        Board.singleton.grid[x, y].scouted = true;
                        break;
                    case Action.VACCINATE:
                        // A dose is used only if one is held. The tile's vaccinated value is
                        // replaced with VaccinationPotency, not added to. The tile is marked
                        // scouted either way.
                        if (Vaccinations > 0)
                        {
                            Vaccinations--;
                            Board.singleton.grid[x, y].vaccinated = VaccinationPotency;

                        }
                        Board.singleton.grid[x, y].scouted = true;
                        break;
                    case Action.TREAT:
                        if (Treatments > 0)
                        {
                            Treatments--;
                            // Treatment clears infection only when a treatment is held. Scouting
                            // still happens without one.
                            Board.singleton.grid[x, y].infected = false;
                        }
                        Board.singleton.grid[x, y].scouted = true;
                        break;
                }
                // Each step waits actionSpeed seconds, and then waits further for as long as the
                // game is paused.
                yield return new WaitForSeconds(actionSpeed);
                //Wait if the game is paused.
                while (GameManager.singleton.paused)
                {
                    yield return null;
                }
            }
            // The trail is hidden before the queue is cleared, and one frame passes before the
            // enemy turn.
            trail.positionCount = 0;
            yield return null;
            actionQueue.Clear();
            // EnemyTurn runs to completion within this call, so locked clears only after tiles and
            // the virus have updated.
            GameManager.singleton.EnemyTurn();
            locked = false;

        }
    }
}
