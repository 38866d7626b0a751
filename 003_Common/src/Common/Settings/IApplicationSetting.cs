namespace Common.Settings
{
    public interface IApplicationSetting<T> : IReadWriteSetting<T>
    {
    }
}
