namespace Multilayer_NN_lib
{
    /// <summary>
    /// Completed, Cancelled and CompletedDrawing are the states from which training or drawing may start.
    /// </summary>
    public enum CalculationStatus
    {
        Completed,
        Cancelled,
        Calculating,
        CancelPending,
        Drawing,
        CompletedDrawing
    }
}
