/*
 * Setting objects that hold a default value. Except for ProductSetting, they read and write
 * through an ISettingsService assigned after construction. Every Value read goes back to that
 * service with the object itself and DefaultValue, so nothing is cached here. ProductSetting keeps
 * the fixed value it was built with.
 */
using System.Xml.Serialization;

namespace Common.Settings
{
    public class ApplicationSetting<T> : ReadWriteSetting<T>, IApplicationSetting<T>
    {
        public ApplicationSetting(T defaultValue) : base(defaultValue)
        {
           
        }
    }

    public class ProductSetting<T> : IProductSetting<T>
    {
        public ProductSetting(T defaultValue)
        {
            Value = defaultValue;
        }
        public T Value { get; private set; }
    }

    public class ReadSetting<T> : IReadSetting<T>, ISetting
    {
        public ReadSetting(T defaultValue)
        {
            DefaultValue = defaultValue;
        }

        public T DefaultValue { get; set; }

        public T Value
        {
	        get
	        {
                return this.SettingsService.ReadSetting<T>(this, DefaultValue);
	        }
        }

        public void WriteSetting()
        {
            this.SettingsService.WriteSetting<T>(this, Value);
        }

        /// <summary>
        /// This must be called before Value or WriteSetting. Until then SettingsService is null,
        /// and both of them throw a NullReferenceException.
        /// </summary>
        public void SetSettingsService(ISettingsService settingsService)
        {
            this.SettingsService = settingsService;
        }

        protected ISettingsService SettingsService { get; private set; }
    }

    public class ReadWriteSetting<T> : ReadSetting<T>, IReadWriteSetting<T>, IReadSetting<T>, ISetting
    {
        public ReadWriteSetting(T defaultValue) : base(defaultValue)
        {
        }

        /// <summary>
        /// Hides the base Value with the same read and adds a setter. Code holding a
        /// ReadSetting&lt;T&gt; reference sees no setter.
        /// </summary>
        public new T Value
        {
            get
            {
                return this.SettingsService.ReadSetting<T>(this, DefaultValue);
            }
            set
            {
                this.SettingsService.WriteSetting<T>(this, value);
            }
        }
    }
}
