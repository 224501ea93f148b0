namespace PyramidCRMConnect
{
    /// <summary>
    /// Shared interface for all Office add-in implementations.
    /// </summary>
    internal interface OfficeAddin
    {
        /// <summary>
        /// Takes object, so one interface can serve every host application.
        /// </summary>
        void OnConnection(object application);
        void OnDisconnection();
    }
}
