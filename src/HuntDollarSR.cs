/*
 * Three seconds after starting, renames this object and every child holding a collider, inactive
 * ones included, to one fixed name.
 */
using System.Collections;
using UnityEngine;

public class HuntDollarSR : MonoBehaviour
{
    private IEnumerator Start()
    {
        yield return new WaitForSeconds(3.0f);

        string name = "CharcoalBriquette(Clone)";

        gameObject.name = name;

        Collider[] colliders = gameObject.GetComponentsInChildren<Collider>(true);

        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].gameObject.name = name;
        }
    }
}
