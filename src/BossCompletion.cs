// Progress within one boss: races won against it (0-based step) out of its race count.
public class BossCompletion
{
    public int currentStep;
    public int totalSteps;

    public BossCompletion(int currentStep, int totalSteps)
    {
        this.currentStep = currentStep;
        this.totalSteps = totalSteps;
    }
}
