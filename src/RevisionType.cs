// NOTE : Do not change the order of the
//    enum members
//    They are arranged from least-to-most
//    significant, which is necessary for
//    the RevisionVersion class to function
//    correctly
public enum RevisionType : byte {
  /// <summary>
  /// The values rise from least to most significant, which RevisionVersion relies on.
  /// </summary>
  Pre_Alpha = 1,
  Alpha = 2,
  Beta = 3,
  Release_Candidate = 4,
  Release = 5
}
