/*
 * One button per upgrade type; the current type's button is highlighted. The buttons call the
 * per-type actions by name, which open that upgrade on the pane.
 */
using UnityEngine;

public class UpgradeButtonGroup : MonoBehaviour
{
	public UpgradePane control;
	public UpgradeType[] types;
	public GameObject[] activeMarks;

	public void SetUpgradeActive(UpgradeType type)
	{
		for (int i = 0; i < types.Length; i++)
		{
			activeMarks[i].SetActive(types[i] == type);
		}
	}

	void Select(UpgradeType type)
	{
		TutorialManager.Instance.TutorialEventCompleted(TutorialEvent.UpgradeChanged);
		control.SetUpgrade(type);
	}

	void TiresAction() { Select(UpgradeType.Tires); }
	void NitroAction() { Select(UpgradeType.Nitro); }
	void IntakeAction() { Select(UpgradeType.Intake); }
	void EngineAction() { Select(UpgradeType.Engine); }
	void GearboxAction() { Select(UpgradeType.Gearbox); }
	void TurboAction() { Select(UpgradeType.Turbo); }
	void BodyAction() { Select(UpgradeType.Body); }
}
