// The recurrence code names its date values DateTime2; they are System.DateTime values
// (the interfaces declare DateTime where their implementations write DateTime2).
global using DateTime2 = System.DateTime;
