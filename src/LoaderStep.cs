/// <summary>
/// One backend step of a load; isAsync is true when it runs in parallel with the others.
/// </summary>
public delegate void LoaderStep(bool isAsync);
