/*
 * Tracks the turn count, score, pause and game-over state, and runs the enemy turn. The enemy turn
 * advances every tile's TurnOver, then spreads the virus, then checks the turn limit. Update
 * toggles pause on Escape, keeps the game paused once it is over, and refreshes the menus and
 * score text every frame.
 */
using UnityEngine;
using TMPro;

public class GameManager : MonoBehaviour
{
    public static GameManager singleton;

    public static bool playerTurn;

    public int turnCounter = 0;
    public int turnLimit;

    public int score = 0;
    public bool paused = false;
    public bool gameOver = false;

    public Transform PauseMenu;
    public Transform GameOverMenu;

    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI scoreUIText;

    public void TogglePause()
    {
        paused = !paused;
    }

    public void GameOver()
    {
        gameOver = true;
    }

    private void Awake()
    {
        singleton = this;
        score = 0;
    }
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            TogglePause();
        }

        // After game over, paused is forced back to true every frame, so Escape cannot resume
        // play.
        paused = paused || gameOver;

        //Set menus
        PauseMenu.gameObject.SetActive(paused && !gameOver);
        GameOverMenu.gameObject.SetActive(gameOver);

        scoreText.text = string.Format("Your score is: {0}", score);

        scoreUIText.text = score.ToString();
    }

    /// <summary>
    /// Ambulance calls this at the end of ExecuteActions. Tile timers and scoring run before virus
    /// spread.
    /// </summary>
    public void EnemyTurn()
    {
        playerTurn = false;
        for (int i = 0; i < Board.singleton.xSize; i++)
        {
            for (int j = 0; j < Board.singleton.ySize; j++)
            {
                Board.singleton.grid[i, j].TurnOver();
            } 
        }
        VirusManager.singleton.TakeTurn();

        turnCounter++;
        // For example, with turnLimit 20 the game ends right after the 20th enemy turn.
        if(turnCounter >= turnLimit)
        {
            GameOver();
        }

        playerTurn = true;
    }
}
