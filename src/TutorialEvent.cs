public enum TutorialEvent { }
