namespace DocumentLibrary {

/// <summary>
/// The document engine's shape kinds (autoshapes, connectors, freehand), as SWIG writes a C++ enum: it crosses to
/// native code as its integer value. Its members come in with the callers that name them (see README).
/// </summary>
public enum ShapeType {
  msoShapeTypeUnknown = -1
}

}
