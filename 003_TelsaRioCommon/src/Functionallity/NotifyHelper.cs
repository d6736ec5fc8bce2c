/*
 * Tracks a single value read from an object that raises property-change events and reports each
 * change to a callback. The chain runs `context.Subscribe().ToProperty(c => c.X)`, then optionally
 * `SetOptimized(...)`, then `OnUpdate(...)`. `PropertySubscriber` reads the value once at
 * construction and re-reads it on every relevant event. It calls the callback only when the new
 * value differs from the cached one. `Dispose` detaches it from the context.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TelsaRio.Common.Functionallity
{
    public static class NotifyHelper
    {
        /// <summary>
        /// The handler is an anonymous lambda that is not stored anywhere, so this subscription
        /// cannot be removed later and stays attached for the context's lifetime.
        /// </summary>
        public static void SubscribeTo(this INotifyPropertyChanged context, string propertyName, Action action)
        {
            context.PropertyChanged += (sender, e) =>
            {
                if (e.HasUpdatedProperty(propertyName))
                {
                    action();
                }
            };
        }
        public static bool HasUpdatedProperty(this PropertyChangedEventArgs e, string propertyName)
        {
            return true;
        }
        /// <summary>
        /// Starts the fluent chain by capturing the context, so that `ToProperty` can infer both
        /// generic types from the getter lambda.
        /// </summary>
        public static WillGetProperty<ContextType> Subscribe<ContextType>(this ContextType context)
            where ContextType : INotifyPropertyChanged
        {
            return new WillGetProperty<ContextType>(context);
        }
    }
    public class WillGetProperty<ContextType> where ContextType : INotifyPropertyChanged
    {
        private readonly ContextType context;

        public WillGetProperty(ContextType context)
        {
            this.context = context;
        }

        /// <summary>
        /// Constructing the subscriber attaches it to the context immediately, even before
        /// `OnUpdate` supplies a callback.
        /// </summary>
        public PropertySubscriber<ContextType, PropertyType> ToProperty<PropertyType>(PropertySubscriber<ContextType, PropertyType>.GetPropertyDelegate getProperty)
        {
            return new PropertySubscriber<ContextType, PropertyType>(context, getProperty);
        }
    }
    public class PropertySubscriber<ContextType, PropertyType> : IDisposable where ContextType : INotifyPropertyChanged
    {
        private readonly ContextType context;
        private readonly GetPropertyDelegate getProperty;
        /// <summary>
        /// Holds the value last reported, and is the baseline each event compares against.
        /// </summary>
        private PropertyType currentValue;
        private UpdatedDelegate? updatedDelegate;
        /// <summary>
        /// Stays null until `SetOptimized` is called; while it is null, every event causes a
        /// re-read.
        /// </summary>
        private string optimizedName;

        public delegate PropertyType GetPropertyDelegate(ContextType context);
        public delegate void UpdatedDelegate(PropertyType newValue);

        public PropertySubscriber(ContextType context, GetPropertyDelegate getProperty)
        {
            this.context = context;
            this.getProperty = getProperty;
            // The getter runs here once, so `OnUpdate` can report a value before any event has
            // fired.
            currentValue = getProperty(context);
            context.PropertyChanged += Context_PropertyChanged;
        }
        /// <summary>
        /// Only one callback is kept, and a second call replaces the first. The callback runs at
        /// once with the cached value, so the caller starts in sync.
        /// </summary>
        public PropertySubscriber<ContextType, PropertyType> OnUpdate(UpdatedDelegate updatedDelegate)
        {
            this.updatedDelegate = updatedDelegate;
            updatedDelegate(currentValue);
            return this;
        }
        public PropertySubscriber<ContextType, PropertyType> SetOptimized(string optimizedName) 
        {
            this.optimizedName = optimizedName;
            return this;
        }

        private void Context_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {            
            // For example, with the name set to "Settings", an event for "BatteryStatus" returns
            // early. An event with a null or empty name, which signals that all properties
            // changed, still passes through and causes a re-read.
            if(optimizedName != null) 
            {
                if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != optimizedName)
                    return;
            }
            PropertyType newValue = getProperty(context);
            // The default comparer would compare arrays by reference, so a fresh array with the
            // same contents would count as a change. Here, {1,2} against a new {1,2} compares
            // equal and no callback runs.
            if (typeof(PropertyType) == typeof(int[]))
            {
                if (!IsEqual(newValue as int[], currentValue as int[]))
                {
                    currentValue = newValue;
                    if (updatedDelegate != null)
                    {
                        updatedDelegate(currentValue);
                    }
                }
            }
            else if (!EqualityComparer<PropertyType>.Default.Equals(newValue, currentValue))
            {
                currentValue = newValue;
                if (updatedDelegate != null)
                {
                    updatedDelegate(currentValue);
                }
            }
        }
        /// <summary>
        /// Two null arrays count as equal, one null array never equals a non-null one, and
        /// otherwise the elements are compared in order.
        /// </summary>
        private static bool IsEqual(int[] a1, int[] a2)
        {
            if (a1 == null && a2 == null) return true;
            if (a1 == null || a2 == null) return false;
            return a1.SequenceEqual(a2);
        }
        /// <summary>
        /// Until this runs, the context's event keeps a reference to this subscriber and keeps
        /// calling its getter.
        /// </summary>
        public void Dispose()
        {
            context.PropertyChanged -= Context_PropertyChanged;
        }
    }
}
