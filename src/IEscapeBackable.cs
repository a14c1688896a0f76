public interface IEscapeBackable { }
