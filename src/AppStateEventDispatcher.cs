public static class AppStateEventDispatcher { }
