using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Owns the level and the snake: a restart puts the level back at its start, or at the point a
/// continue resumes from, and spawns a new snake there.
/// </summary>
public class GamePlayController : MonoBehaviour {
    public Text scoreLabel;
    public LevelController level;
    public Transform snakePrefab;

    private Transform snake;
    private int continues;

    public void Restart(LevelController.CounterData counterData) {
        ClearScreen();
        level.Restart();
        // Only a continue carries counters over; a new run keeps the level's fresh ones.
        if (counterData.isContinue) {
            level.SetCounterData(counterData);
        } else {
            continues = 0;
        }

        snake = Instantiate(snakePrefab, snakePrefab.position, snakePrefab.rotation);
        snake.gameObject.SetActive(true);

        // The camera comes back down with the snake, so the backgrounds are not moved on.
        Transform cam = Camera.main.transform;
        float offsetY = cam.GetComponent<SneikCameraFollow>().offsetY;
        cam.position = new Vector3(cam.position.x, snake.position.y + offsetY, cam.position.z);
    }

    public void Continue() {
        Restart(level.GetContinueCounterData());
        continues++;
    }

    public int GetContinuesNumber() {
        return continues;
    }

    public void HideTraps() {
        level.HideTraps();
    }

    public void ClearScreen() {
        if (snake != null) {
            Destroy(snake.gameObject);
        }
    }
}
