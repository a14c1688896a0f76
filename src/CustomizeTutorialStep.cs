public enum CustomizeTutorialStep { }
