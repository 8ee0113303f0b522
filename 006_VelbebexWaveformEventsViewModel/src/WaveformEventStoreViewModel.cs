/*
 * Keeps an editable working list of decoding-configuration view models built from a store's
 * entries, and writes that list back to the store only when Commit is called. Add and
 * ShowConfigurationEditingDialog open a dialog on a new view model. On acceptance they commit it,
 * fill an empty name, make the name unique and raise a change notice for Configurations. Remove
 * changes only the working list. Commit matches the list against the store by plugin and then asks
 * the store to reprocess its data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Velbebex.Interfaces.DataSources;
using Velbebex.Interfaces.Help;
using Velbebex.Interfaces.UI;
using Velbebex.WaveformEvents.Model;
using Velbebex.WaveformEvents.Model.Config;

namespace Velbebex.WaveformEvents.ViewModel
{
    public sealed class WaveformEventStoreViewModel<TWaveformEvent> : INotifyPropertyChanged where TWaveformEvent : IWaveformEvent
    {
        private readonly IDecodingConfigStore<TWaveformEvent> model;
        private readonly IList<ISerialDataSource> availableChannels;
        private readonly IList<DecodingConfigViewModel> configurations;
        private readonly IEnumerable<WaveformEventDescriptor> plugins;

        public WaveformEventStoreViewModel( IDecodingConfigStore<TWaveformEvent> model, IList<WaveformEventDescriptor> plugins, IList<ISerialDataSource> availableChannels )

        {
            // OrderBy is deferred, so each enumeration of Plugins sorts the passed list again and
            // shows any later changes to it.
            this.plugins = plugins.OrderBy( p => p.DisplayName);
            this.model = model;
            this.availableChannels = availableChannels;
            // ToList gives a separate working list, so adding, removing or replacing entries
            // leaves the store unchanged until Commit.
            this.configurations = model.Configurations.Select( c => this.Create( c ) ).ToList();
        }

        public IList<DecodingConfigViewModel> Configurations => configurations;

        public IEnumerable<WaveformEventDescriptor> Plugins => plugins;

        public void Add( WaveformEventDescriptor decoderDescriptor )
        {
            var decodingConfigViewModel = new DecodingConfigViewModel( DecodingConfigFactory.Create( decoderDescriptor ),
                availableChannels, model.AutoDetectSettings );

            // The new configuration is added only when the dialog returns true; a cancelled dialog
            // leaves the list untouched.
            if( SimpleIoC.Current.Resolve<IViewLocator>().OpenDialogThenDisposeFor( decodingConfigViewModel) )
            {
                decodingConfigViewModel.Commit();

                decodingConfigViewModel.CreateNameIfEmpty();

                decodingConfigViewModel.Name = UniqueName( decodingConfigViewModel.Name );

                configurations.Add( decodingConfigViewModel );

                NotifyPropertyChanged( nameof(Configurations) );
            }
        }

        /// <summary>
        /// Appends a counter starting at 2 until no entry has the name: with "Uart" and "Uart2"
        /// already present, "Uart" and then "Uart2" are rejected, so "Uart3" is returned.
        /// </summary>
        private string UniqueName( string name )
        {
            var uniqueName = name;
            var number = 1;

            while( configurations.Any( v => v.Name == uniqueName ) )
            {
                number += 1;
                uniqueName = string.Format( "{0}{1}", name, number ); // make it unique
            }

            return uniqueName;
        }

        public void Remove( DecodingConfigViewModel config )
        {
            configurations.Remove( config );
            NotifyPropertyChanged( nameof(Configurations) );
        }

        public bool ShowConfigurationEditingDialog( DecodingConfigViewModel config )
        {
            // Edits go to a new view model over the same DecodingConfig, and the listed entry is
            // swapped for it only if the dialog is accepted.
            var updatedConfig = new DecodingConfigViewModel( config.DecodingConfig, availableChannels, model.AutoDetectSettings );

            var result = SimpleIoC.Current.Resolve<IViewLocator>().OpenDialogFor(updatedConfig);
            if( result )
            {
                updatedConfig.Commit();
                updatedConfig.CreateNameIfEmpty();
                // An unchanged name already belongs to the entry being replaced, so checking it
                // would wrongly add a suffix.
                if( config.Name != updatedConfig.Name)
                {
                    updatedConfig.Name = UniqueName( updatedConfig.Name) ;
                }

                // Replaces the entry in place, so the edited configuration keeps its position in
                // the list.
                configurations[ configurations.IndexOf( config ) ] = updatedConfig;
                NotifyPropertyChanged( nameof(Configurations) );
            }

            return result;
        }

        public void Commit()
        {
            // Counts down so that removing a store entry does not shift the indexes still to be
            // visited.
            for (int i = model.Configurations.Count - 1; i >= 0; i--)
            {
                var old = model.Configurations[i];
                // Store entries whose plugin no longer appears in the working list are removed.
                if (!configurations.Any(c => c.DecodingConfig.Plugin.Equals(old.Config.Plugin)))
                {
                    model.RemoveDecoder( old );
                }
            }

            foreach (var c in configurations)
            {
                c.Commit();
                var cfg = c.DecodingConfig;
                // A store entry with an equal plugin is edited; otherwise the configuration is
                // added as new.
                var old = model.Configurations.FirstOrDefault(v => v.Config.Plugin.Equals(cfg.Plugin));
                if (old != null)
                {
                    model.EditDecoder(old);
                }
                else
                {
                    model.AddDecoder(cfg);
                }
            }


            // Runs once, after all removals, edits and additions are done.
            model.ReprocessData();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }
        public void ShowHelp()
        {
            SimpleIoC.Current.Resolve<IAppHelp>().ShowHelpTopic( "WVE_Help_Display" );
        }


        private DecodingConfigViewModel Create( IntervalDataProvider<TWaveformEvent> model )
        {
            return new DecodingConfigViewModel( model.Config, availableChannels, this.model.AutoDetectSettings);
        }
    }
}
