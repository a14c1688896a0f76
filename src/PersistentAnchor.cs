public static class PersistentAnchor { }
