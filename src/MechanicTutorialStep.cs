public enum MechanicTutorialStep { }
