public class FreeFuelTimer { }
