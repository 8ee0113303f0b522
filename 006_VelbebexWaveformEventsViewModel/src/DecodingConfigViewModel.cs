/*
 * Wraps a decoding configuration for editing. Each property setter replaces the whole
 * configuration with an updated copy from a With method. The constructor deep-copies the plugin
 * settings and builds channel view models. CheckConfiguration validates the required channels, and
 * Commit writes plugin settings and channel edits back. When the plugin exposes a baud-rate
 * setting, a callback passed to the channel view models snaps a reported rate to the nearest
 * predefined value if it lies within 0.5%.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.Helpers.Extensions.Enumerable;
using Velbebex.Interfaces.DataSources;
using Velbebex.WaveformEvents.Model;
using Velbebex.WaveformEvents.Model.Config;
using Velbebex.WaveformEvents.Model.Config.Attributes;
using Velbebex.CycleMeasure.Model.DeepMeasure;

namespace Velbebex.WaveformEvents.ViewModel {
	public class DecodingConfigViewModel {
		public DecodingConfigViewModel(DecodingConfig model, IList<ISerialDataSource> availableChannels ,Func<ISerialDataSource, DetectedSettings> autoDetect = null) {
			// Plugin settings are replaced by their DeepCopy results, so this view model edits its
			// own binder list rather than the one held by model.
			DecodingConfig = model.WithPluginSettings(model.PluginSettings.Select(l => l.DeepCopy()).ToList());

			// IsMeasureDecoder reads PluginSettings, so DecodingConfig must be assigned first.
			// Without a baud-rate setting, null is passed and no baud callback is wired.
			var getBaudrate = IsMeasureDecoder() ? GetBaud : (Action<int>)null;

			ChannelSettings = ChannelConfigViewModelHelpers.GetViewModels(DecodingConfig.Channels, availableChannels,
				model.Plugin is DeepMeasureDecoder, autoDetect, getBaudrate).ToList();
		}

		#region Getter/Private Properties
		public IProtocolPlugin Plugin => DecodingConfig.Plugin;
		public IList<SettingBinder> PluginSettings => DecodingConfig.PluginSettings;
		public IList<ChannelConfigViewModel> ChannelSettings { get; }

		public DecodingConfig DecodingConfig { get; private set; }

		private DecodingTableSettings TableSettings {
			get { return DecodingConfig.TableSettings; }
			// Writes go through WithTableSettings, so DecodingConfig becomes a new instance and
			// any earlier reference keeps the old values.
			set { DecodingConfig = DecodingConfig.WithTableSettings(value); }
		}

		private DecodingGraphSettings GraphSettings {
			get { return DecodingConfig.GraphSettings; }
			set { DecodingConfig = DecodingConfig.WithGraphSettings(value); }
		}
		#endregion

		#region Public Properties
		public string Name {
			get => DecodingConfig.Name;
			set => DecodingConfig = DecodingConfig.WithName(value);
		}
		public bool Enabled {
			get => DecodingConfig.Enabled;
			set => DecodingConfig = DecodingConfig.WithEnabled(value);
		}
		public bool BetweenRulers {
			get => DecodingConfig.BetweenRulers;
			set => DecodingConfig = DecodingConfig.WithBetweenRulers(value);
		}

		public bool DisplayInGraph {
			get => GraphSettings.Enabled;
			set => GraphSettings = GraphSettings.WithEnabled(value);
		}
		public ByteDisplayType GraphDisplayType {
			get => GraphSettings.ByteDisplayType;
			set => GraphSettings = GraphSettings.WithByteDisplayType(value);
		}

		public bool DisplayInTable {
			get => TableSettings.Enabled;
			set => TableSettings = TableSettings.WithEnabled(value);
		}
		public ByteDisplayType TableDisplayType {
			get => TableSettings.ByteDisplayType;
			set => TableSettings = TableSettings.WithByteDisplayType(value);
		}

		public bool StatisticsEnabled {
			get => TableSettings.StatisticsEnabled;
			set => TableSettings = TableSettings.WithStatisticsEnabled(value);
		}
		#endregion


		private bool IsMeasureDecoder() {
			return GetBaudrateSetting() != null;
		}
		private SettingBinder GetBaudrateSetting() {
			return PluginSettings.FirstOrDefault(m => m.Attribute is AdvancedOptionBaudRateAttribute);
		}

		public bool CheckConfiguration() {
			// The list is materialized so Validate runs on each required channel before Valid is
			// read. With no required channels the result is true.
			var requiredChannels = ChannelSettings.Where(n => n.Required).DoLazy(o => o.Validate()).ToList();
			return requiredChannels.All(p => p.Valid);
		}
		public void Commit() {
			foreach (var setting in PluginSettings) {
				setting.Commit();
			}
			// Each channel view model's Commit result becomes the configuration's new channel
			// list.
			DecodingConfig = DecodingConfig.WithChannels(ChannelSettings.Select(q => q.Commit()).ToList());
		}

		public void CreateNameIfEmpty() {
			if (string.IsNullOrWhiteSpace(Name)) {
				var name = new System.Text.StringBuilder();
				name.Append(Plugin.GetDisplayName());

				// Channels without a reference are skipped. Plugin name X with references A and B
				// gives "X - A / B", and with none it gives just "X".
				var channelOutputs = string.Join(" / ", ChannelSettings.Where(r => r.ChannelReference != null).Select(s => s.ChannelReference.ToString()));
				if (!string.IsNullOrWhiteSpace(channelOutputs)) {
					name.Append(" - ");
					name.Append(channelOutputs);
				}

				Name = name.ToString().Trim();
			}
		}
		private void GetBaud(int baudrate) {
			var baudrateSetting = GetBaudrateSetting();
			var attribute = (AdvancedOptionBaudRateAttribute)baudrateSetting.Attribute;

			// int.MaxValue marks that no candidate was found. An empty PreDefined array leaves it,
			// and the raw rate is stored.
			int bestBaud = int.MaxValue;
			int trialTune = int.MaxValue;

			for (int i = 0; i < attribute.PreDefined.Length; i++) {
				var trialValue = attribute.PreDefined[i];
				int tuning = Math.Abs(trialValue - baudrate);
				// Strict less-than keeps the first of two equally close candidates.
				if (tuning < trialTune) {
					bestBaud = trialValue;
					trialTune = tuning;
				}
			}

			// For example, 9620 against 9600 deviates by about 0.0021, so 9600 is stored. A
			// measured 9700 deviates by about 0.0103, so 9700 itself is stored.
			if (bestBaud < int.MaxValue && Math.Abs(1.0 - ((double) bestBaud/baudrate)) < 0.005) {
				baudrateSetting.Value = bestBaud;
				return;
			}
			baudrateSetting.Value = baudrate;
		}
	}
}
