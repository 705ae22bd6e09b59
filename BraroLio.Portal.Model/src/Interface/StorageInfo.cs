namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// Value type: assigning it copies all three fields.
    /// </summary>
    public struct StorageInfo
    {
        public string? Location { get; set; }
        public string? Filename { get; set; }
        public string? Container { get; set; } //Name of the container where location is mounted.
    }
}
