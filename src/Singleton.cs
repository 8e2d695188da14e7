/*
 * Abstract MonoBehaviour base with a string constant and a static TestFunc.
 */
using UnityEngine;

public abstract class Singleton : MonoBehaviour {

    public const string className = "";
    
    public static string TestFunc()
    {
        return string.Empty;
    }
}
