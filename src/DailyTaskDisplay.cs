/*
 * Draws one row of the daily tasks list: title, description with the required count, and either a
 * progress text or a checkmark once the reward is collected. The background reflects the task's
 * status and whether the row has focus. The pane calls Setup once, then SetTask on each refresh
 * and SetFocused when focus moves. Pressing the row reports its task type back to the pane.
 */
using MIVEFEN.Localization;
using UnityEngine;

public class DailyTaskDisplay : MonoBehaviour
{
    [SerializeField] private DailyTasksPane parent = null;

    public DailyTaskType type;

    // UI display.
    private DailyTaskStatus status;
    /// <summary>
    /// Status is cached from the last SetTask call, so SetFocused can restyle the background
    /// without the task.
    /// </summary>
    private bool isFocused;

    [SerializeField] private TMLocalizedLabel titleDisplay = null;
    [SerializeField] private TMLocalizedLabel descDisplay = null;
    [SerializeField] private TextMesh progressDisplay = null;
    [SerializeField] private SpriteRenderer bgRenderer = null;
    [SerializeField] private Sprite focusedUnderlaySprite = null;
    [SerializeField] private Sprite completedUnderlaySprite = null;
    [SerializeField] private GameObject checkmark = null;
    [SerializeField] private MenuButton button = null;

    public void Setup(DailyTasksPane parent)
    {
        this.parent = parent;
        // The button is linked to the Roller found in this row's parent hierarchy.
        button.roller = GetComponentInParent<Roller>();
    }

    public void SetTask(DailyTask task)
    {
        type = task.type;
        status = task.status;

        titleDisplay.Refresh(task.Data.titleId);
        // The required count is passed into the description text, for example for a "do N races"
        // style text.
        descDisplay.Refresh(task.Data.descId, task.Data.requiredCounter.ToString());

        if (task.status != DailyTaskStatus.RewardCollected)
        {
            // Shows progress as counter over required count, for example "3/5".
            progressDisplay.text = task.counter + "/" + task.Data.requiredCounter;
            progressDisplay.gameObject.SetActive(true);

            titleDisplay.Display.color = Color.white;
            descDisplay.Display.color = Color.white;

            checkmark.SetActive(false);
        }
        else
        {
            // Show checkmark instead. 
            progressDisplay.gameObject.SetActive(false);

            titleDisplay.Display.color = Color.gray;
            descDisplay.Display.color = Color.gray;

            checkmark.SetActive(true);
        }

        RefreshUnderlay();
    }

    private void RefreshUnderlay()
    {
        // The colour is reset first, so a green tint from an earlier focused Completed state does
        // not linger.
        bgRenderer.color = Color.white;

        if (isFocused)
        {
            // A focused Completed row is tinted green and keeps its current sprite. Any other
            // focused row gets the focus sprite.
            if (status == DailyTaskStatus.Completed)
            {
                bgRenderer.color = Color.green;
            }
            else
            {
                bgRenderer.sprite = focusedUnderlaySprite;
            }

            return;
        }

        switch (status)
        {
            case DailyTaskStatus.Completed:
                {
                    bgRenderer.sprite = completedUnderlaySprite;
                    break;
                }
            case DailyTaskStatus.RewardCollected:
            case DailyTaskStatus.Active:
                {
                    // Unfocused Active and collected rows show no underlay sprite.
                    bgRenderer.sprite = null;
                    break;
                }
        }
    }

    public void SetFocused(bool focused)
    {
        isFocused = focused;
        RefreshUnderlay();
    }

    #region UI Events
    private void PressAction()
    {
        parent.TaskItemPressed(type);
    }
    #endregion
}
