public static class GameSessionInfo { }
