using UnityEngine;

public class RandomRotation : MonoBehaviour
{
    [SerializeField]
    private float minRotation;
    [SerializeField]
    private float maxRotation;

    void Start()
    {
        // Only the z angle is randomized; x and y keep their current local values.
        transform.localRotation = Quaternion.Euler(new Vector3()
        {
            x = transform.localEulerAngles.x,
            y = transform.localEulerAngles.y,
            z = Random.Range(minRotation, maxRotation)
        });
    }
}
