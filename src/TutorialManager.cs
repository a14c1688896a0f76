public class TutorialManager { }
