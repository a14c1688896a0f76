using UnityEngine;

// The race screen's finish banner (wired in the scene; RaceUI keeps a reference only).
public class FinishDisplay : MonoBehaviour
{
}
