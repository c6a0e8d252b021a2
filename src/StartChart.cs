/*
 * Its Start and Update bodies are empty, so it adds no behavior.
 */
using UnityEngine;

public class StartChart : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
