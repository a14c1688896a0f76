public static class EscapeButtonHandler { }
