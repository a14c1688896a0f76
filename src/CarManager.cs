public class CarManager { }
