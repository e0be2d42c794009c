using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class spawnPlatforms : MonoBehaviour
{
    public GameObject platform;
    private float time = 0;
    public GameObject leftAncor;
    public GameObject RightAncor;
    public GameObject lowestAnocr;
    private GameObject HighestAncor;
    Vector2[] pointsAlongCurve = new Vector2[100];

    /// <summary>
    /// Each read builds the array from the curve points, so gizmo drawing always sees the current
    /// values.
    /// </summary>
    Vector3[] debugPoints => System.Array.ConvertAll(pointsAlongCurve, p => (Vector3)p);

    // Start is called before the first frame update
    void Start()
    {
        HighestAncor = RightAncor;
        // This overwrites the inspector value, so lowestAnocr always starts as the left anchor.
        lowestAnocr = leftAncor;

        float t = Time.time;
        Vector2 startPos = leftAncor.transform.position;

        // The names are crossed: tempRight holds the left anchor and tempLeft holds the right.
        GameObject tempRight = leftAncor;
        GameObject tempLeft = RightAncor;
        GameObject tempLowest = lowestAnocr;
        GameObject tempHighest = HighestAncor;

        for (int i = 0; i < pointsAlongCurve.Length; i++) {
            // t advances by 0.5001 per pass and time is set to t + 0.5, so this branch runs on
            // every iteration.
            if (t > time) {
                time = t + 0.5f;

                float distanceOne = Vector3.Distance(tempRight.transform.position, transform.position);
                float distanceTwo = Vector3.Distance(tempLeft.transform.position, transform.position);

                // The anchor farther from the spawner is treated as lowest; equal distances keep
                // the previous choice.
                if (distanceOne > distanceTwo) {
                    tempLowest = tempRight;
                    tempHighest = tempLeft;
                } else if (distanceTwo > distanceOne) {
                    tempLowest = tempLeft;
                    tempHighest = tempRight;
                }


                

                if (tempHighest != null) {
                    // The spawner moves 100 units above the highest anchor, and only its x is then
                    // used for offsets.
                    transform.position = new Vector2(transform.position.x, tempHighest.transform.position.y + 100);

                    float tempY = tempHighest.transform.position.y;



                    // The next step sits 1.2 to 1.8 units above the highest anchor, for example
                    // 3.0 to 3.6 when it is at 1.8.
                    float tempCo = Random.Range(tempY+1.2f, tempY+1.8f);

                    if (tempLowest == tempLeft) {

                        float tempX = transform.position.x;
                        // Horizontal spread is plus or minus 5 units around the spawner's x.
                        float tempXRandom = Random.Range(tempX-5f,tempX+5f);

                        Vector2 pos = new Vector2(tempXRandom,tempCo);
                        tempLeft.transform.position = pos;

                       
                    } else if (tempLowest == tempRight) {

                        float tempX = transform.position.x;
                        float tempXRandom = Random.Range(tempX - 5f, tempX + 5f);

                        Vector2 pos = new Vector2(tempXRandom, tempCo);

                        tempRight.transform.position = pos;
                    }

                    
                }

            }


            Vector2 endPos = tempLowest.transform.position;
            // Each entry records the position before this step's move, so entry 0 is the left
            // anchor's start.
            pointsAlongCurve[i] = startPos;
            startPos = endPos;
            t += 0.5001f;

        }       

        foreach (var v in debugPoints) {

            float randomScaleX = Random.Range(0.6f, 1f);
            float randomScaleY = Random.Range(0.8f, 1f);
            // Each copy gets its own random size, and the prefab keeps its own.
            Instantiate(platform, v, Quaternion.identity).transform.localScale = new Vector3(randomScaleX, randomScaleY, 0);
        }
    }

    private void OnDrawGizmos() {
#if UNITY_EDITOR
        // Handles comes from UnityEditor, so the path is drawn only in the editor.
        Handles.DrawPolyLine(debugPoints);
#endif
    }
}
