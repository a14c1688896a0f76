/*
 * Value holder that records whether it was ever set. Assigning Value, even to default(T), marks it
 * dirty. A default struct is clean, and nothing here clears the flag.
 */
namespace Fabric {

  /// <summary>
  /// Optional struct for initialising settings within a Fabric Component
  /// If a parameter is not explicitly set, it won't dirty the Initialiser.
  /// </summary>
  /// <typeparam name="T">Parameter type to be initialised.</typeparam>
  public struct InitialiseParameter<T> {
    private T _value;
    private bool _isDirty;

    public bool IsDirty {
      get {
        return _isDirty;
      }
    }

    public T Value {
      get {
        return _value;
      }
      set {
        _value = value;
        _isDirty = true;
      }
    }
  }
}
