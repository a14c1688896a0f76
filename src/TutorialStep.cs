public enum TutorialStep { }
