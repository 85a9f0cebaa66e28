using UnityEngine;

/// <summary>
/// An apple on the track, placed at random across it; the snake eats it by touching it.
/// </summary>
public class AppleController : MonoBehaviour {
    public Vector2 range = new Vector2(8, 0);

    public void SetRandomPosition() {
        SetRandomPositionAtRange(range);
    }

    /// <summary>
    /// x is drawn across the range; y moves around where SetApplePosition put it.
    /// </summary>
    public void SetRandomPositionAtRange(Vector2 range) {
        float randX = Random.Range(-(range.x * 10), range.x * 10) * 0.1f;
        float randY = Random.Range(-(range.y * 10), range.y * 10) * 0.1f;
        transform.localPosition = new Vector3(randX, transform.localPosition.y + randY, transform.localPosition.z);
    }

    void OnTriggerEnter2D(Collider2D other) {
        if (other.gameObject.tag == "Player") {
            // Hidden first, so the same apple can't be counted twice.
            gameObject.SetActive(false);
            GlobalHelper.SharedInstance().SetAppleScore(1);
        }
    }
}
