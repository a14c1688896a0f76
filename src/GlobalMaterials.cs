/*
 * Holds base materials assigned in the inspector for shared use.
 */
using UnityEngine;

public class GlobalMaterials : MonoBehaviour
{
    public Material[] baseMaterials;

}
