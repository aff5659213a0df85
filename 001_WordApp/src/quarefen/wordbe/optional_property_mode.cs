namespace quarefen.wordbe {

/// <summary>
/// The engine's optional-property mode, passed to and read from TableBorderOptionalProperty as its int value; no caller
/// names a member.
/// </summary>
public enum optional_property_mode {
}

/// <summary>
/// Which value of an optional property TableBorderOptionalProperty.setValue sets, passed as its int value; no caller
/// names a member.
/// </summary>
public enum optional_property_value {
}

}
