// Stand-in for iTween: shaking an object in place and turning it toward a point.
using UnityEngine;

public class iTween : MonoBehaviour
{
    Vector3 origin, amount;
    float timeLeft;

    public static void ShakePosition(GameObject target, Vector3 amount, float time)
    {
        iTween it = target.GetComponent<iTween>();
        if (it == null)
        {
            it = target.AddComponent<iTween>();
            it.origin = target.transform.localPosition;
        }
        it.amount = amount;
        it.timeLeft = time;
    }

    public static void LookUpdate(GameObject target, Vector3 point, float time)
    {
        Transform t = target.transform;
        Vector3 dir = point - t.position;
        if (dir == Vector3.zero) return;
        t.rotation = Quaternion.Slerp(t.rotation, Quaternion.LookRotation(dir), Mathf.Clamp01(Time.deltaTime * time));
    }

    void Update()
    {
        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0f)
        {
            Destroy(this);
            return;
        }
        transform.localPosition = origin + new Vector3(amount.x * Random.Range(-1f, 1f), amount.y * Random.Range(-1f, 1f), amount.z * Random.Range(-1f, 1f));
    }

    // Removed, when time is up or by another script: put the object back.
    void OnDestroy() => transform.localPosition = origin;
}
