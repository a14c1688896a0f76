public static class DistributedPrefs { }
