/*
 * Runs Global.Init in Awake and Global.LateInit in Start, turns one linear step counter into a
 * boss index and the progress within that boss, and draws debug buttons and a slider in OnGUI.
 */
using UnityEngine;

public class Test : MonoBehaviour
{
    int[] bossStepCounts = { 2, 2, 2, 3 };
    /// <summary>
    /// Each entry is the running sum of bossStepCounts, so when one array changes the other must
    /// change with it.
    /// </summary>
    int[] bossStepTotals = { 2, 4, 6, 9 }; // Non-inclusive -1

    public PlayerCar car;

    public ChangeableStatDisplay statDisplay;
    public ChangeableStatDisplay statDisplay2;

    public Font font;
    public Animation anim;

    public int step = 0;

    public int boss;
    public int bossStep;
    public int bossSteps;

    AnimationClip clip;

	public Transform cube;

    float testval;

    void Awake()
    {
        Global.Init();
    }

    void Start()
    {
        Global.LateInit();
    }

    void Method1()
    {
        
    }

    void Method2()
    {
        


    }

    public int CurrentBoss
    {
        get
        {
            int boss;

            boss = bossStepTotals.Length - 1;

            int pos = step;
            // Walks down from the last boss while the previous boss's running total is still above
            // step. For step 5, index 3 fails on 6 > 5, and index 2 stops because 4 is not above
            // 5, so boss is 2. A step of 6 or more gives 3, and 0 or 1 gives 0.
            for (boss = bossStepTotals.Length - 1; boss > 0 && bossStepTotals[boss - 1] > pos; boss--) ;

            return boss;
        }
    }

    public int CurrentBossStep
    {
        get
        {
            // Subtracts the steps used by earlier bosses: step 5 gives 5 - 4 = 1 of boss 2's 2
            // steps.
            if (CurrentBoss == 0)
                return step;
            else
                return step - bossStepTotals[CurrentBoss - 1];
        }
    }

    public int CurrentBossSteps
    {
        get
        {
            return bossStepCounts[CurrentBoss];
        }
    }

    void Update()
    {
        // Copies the computed values into the public fields every frame.
        boss = CurrentBoss;
        bossStep = CurrentBossStep;
        bossSteps = CurrentBossSteps;
    }

    void SerializationCheck()
    {

    }

    void OnGUI()
    {
        if (GUIGrid.Button(3, 0, "test"))
        {
            PseudoStack<int> stack = new PseudoStack<int>() {1, 2, 3, 4, 5, 6, 7, 1};

            stack.PopFirst(1);
            
        }

        if (GUIGrid.Button(4, 0, "testbar"))
        {
            this.statDisplay.Set(23, 5);    
            this.statDisplay2.Set(23, 5);    
        }

        if (GUIGrid.Button(5, 0, "upgrade count test"))
        {
            CarData data = GameData.instance.cars[0];
            
           
        }
         
        if (GUIGrid.Button(6, 0, "rawwr"))
        {
            Object[] raws = Resources.LoadAll("punding_skull 1");

            foreach (Object raw in raws)
            {
              
            }
        }

        RawManager.DrawDebugButtons(0, 4);


        testval = GUI.HorizontalSlider(new Rect(500, 200, 100, 50), testval, 1000, 5000);
        GUI.Box(new Rect(500, 300, 100, 50), Helper.GetInwardTaperedValue(testval, 2000, 3500, 3700, 4000, 0.3f).ToString("f2") + "\n" + testval.ToString("f2"));
    }
}
