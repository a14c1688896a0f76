public static class ProfileData { }
