public class Loader { }
