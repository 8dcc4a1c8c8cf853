/// <summary>
/// Callback that receives an array of CC cells and a cC context.
/// </summary>
internal delegate void RowHandler(CC[] cells, cC context);
