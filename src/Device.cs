public static class Device { }
