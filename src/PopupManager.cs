public static class PopupManager { }
