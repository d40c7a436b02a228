/*
 * Removes its own game object as soon as it starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBuildNumber : MonoBehaviour
{
    private Text text;

    void Start()
    {
        text = GetComponent<Text>();

        Destroy(gameObject);
    }
}
