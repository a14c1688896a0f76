public enum UpgradeTutorialStep { }
