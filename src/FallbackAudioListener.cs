public static class FallbackAudioListener { }
