/// <summary>Reads one value from a style source; false when the source does not set it.</summary>
internal delegate bool ResolveFunc<T>(NodeBase2 source, out T value, object[] args);
