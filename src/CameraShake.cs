/*
 * Drifts this object randomly around its starting position at a constant speed, and closes the
 * loading window when RoadData reports a finished load. Start registers the load listener and
 * OnDestroy removes it.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour {

    private Vector3 originalPos;
    private Vector3 newPos;

    public GameObject windowLoading;//外部参照用 ロード画面

    [SerializeField] private float moveSpeed = 0.02f;
    [SerializeField] private float moveRadius = 0.5f;

	// Use this for initialization
	void Start () {
        this.originalPos = this.transform.position;
        this.newPos = this.transform.position;

        RoadData.AddOnLoadListener(OnLoad);
    }
	
	// Update is called once per frame
	void Update () {
        // The threshold is one frame's step, so a new target is chosen before the current one
        // would be overshot; with moveSpeed 0.02 and deltaTime 0.02 that is 0.0004 units.
        if (Vector3.Distance(this.transform.position, this.newPos) <= this.moveSpeed * Time.deltaTime)
        {
            // Targets lie on a sphere of radius moveRadius around the start, never drifting away
            // from it.
            newPos = this.originalPos + Random.onUnitSphere * moveRadius;
        }

        // Normalizing makes each step exactly moveSpeed times deltaTime long, whatever the
        // distance left.
        this.transform.position += (this.newPos - this.transform.position).normalized * Time.deltaTime * this.moveSpeed;
    }

    void OnLoad(bool ok)//RoadDataからのロード完了を検知
    {
        windowLoading.SetActive(false);//ロード画面を閉じる
    }

    void OnDestroy()//消えるとき
    {
        RoadData.RemoveOnLoadListener(OnLoad);//リスナーを解除する
    }
}
