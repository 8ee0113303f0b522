using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// Base of the options of one channel: each option shows and changes part of the channel's
    /// settings, and raises its own properties again, and has its commands checked again, when
    /// the settings they rest on change.
    /// </summary>
    public abstract class ChannelOptionViewModelBase : ViewModelBase
    {
        private readonly Dictionary<string, string[]> forwarded = new Dictionary<string, string[]>();
        private readonly IDisposable subscription;

        protected ChannelOptionViewModelBase(ChannelGroupViewModel channel)
        {
            Channel = channel;
            subscription = channel.WhenPropertyChanged.Subscribe(OnChannelChanged);
        }

        protected ChannelGroupViewModel Channel { get; }

        /// <summary>
        /// Raises the named properties of this option whenever the channel's property changes.
        /// </summary>
        protected void Forward(string channelProperty, params string[] properties)
        {
            forwarded[channelProperty] = properties;
        }

        /// <summary>
        /// Puts this option's own settings back, with the action, whenever the channel is reset.
        /// </summary>
        protected void OnReset(Action reset)
        {
            Channel.Channel.WasReset += reset;
            ShouldDispose(Disposable.Create(() => Channel.Channel.WasReset -= reset));
        }

        private void OnChannelChanged(string name)
        {
            if (name != null && forwarded.TryGetValue(name, out var properties))
            {
                foreach (var property in properties)
                    RaisePropertyChanged(property);
                this.RaiseCommandsCanExecuteChanged();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                subscription.Dispose();
            base.Dispose(disposing);
        }
    }
}
