/*
 * Holds the hardware decoding on/off flag and the chosen graphics adapter id in memory, and writes
 * both back to the setting as one object whenever either changes. Graphics cards are fetched from
 * the card service, cut down to one per adapter id, sorted in reverse of GraphicsCardSorter's
 * order and wrapped in view models, one of which is marked selected. That list is built lazily on
 * the first GetGraphicsCardViewModelsAsync call, and the same task is returned afterwards, so the
 * selection state lives on those shared view model instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using CameraCompanion.Media.Video;
using CameraCompanion.Properties;
using CameraCompanion.Media.Video.Configuration.Private.GraphicsCards;

namespace CameraCompanion.Components.Configuration.Customize.Video.Private
{
    internal class HardwareDecodingService : IHardwareDecodingService
    {
        private readonly IHardwareDecodingSetting hardwareDecodingSetting;
        private readonly IGraphicsCardService graphicsCardService;
        /// <summary>
        /// Wraps the task rather than its result, so concurrent first callers share one in-flight
        /// fetch; ExecutionAndPublication runs the factory only once.
        /// </summary>
        private readonly Lazy<Task<IEnumerable<GraphicsCardViewModel>>> lazyGraphicsCardViewModels;
        private bool isHardwareDecodingEnabled;
        private uint selectedDecodingCardAdapterId;

        public HardwareDecodingService(IHardwareDecodingSetting hardwareDecodingSetting, IGraphicsCardService graphicsCardService)
        {
            this.hardwareDecodingSetting = hardwareDecodingSetting;
            this.graphicsCardService = graphicsCardService;

            // Both cached values are read from the setting only here; after this, the fields
            // change only through this instance's own members.
            isHardwareDecodingEnabled = hardwareDecodingSetting.Value.IsEnabled;
            selectedDecodingCardAdapterId = hardwareDecodingSetting.Value.AdapterId;

            lazyGraphicsCardViewModels = new Lazy<Task<IEnumerable<GraphicsCardViewModel>>>(ListGraphicsCardViewModelsAsync, LazyThreadSafetyMode.ExecutionAndPublication);
        }

        public bool IsHardwareDecodingEnabled
        {
            get { return isHardwareDecodingEnabled; }
            set
            {
                isHardwareDecodingEnabled = value;
                // Writes a fresh object holding both fields, so the stored setting always carries
                // the current adapter id next to the flag.
                hardwareDecodingSetting.Value = new HardwareDecodingSerializable
                {
                    IsEnabled = isHardwareDecodingEnabled,
                    AdapterId = selectedDecodingCardAdapterId
                };
            }
        }

        public bool IsHardwareDecodingSupported
        {
            // Support depends only on running as a 64-bit process, not on which cards are present.
            get { return Environment.Is64BitProcess; }
        }

        public Task<IEnumerable<GraphicsCardViewModel>> GetGraphicsCardViewModelsAsync()
        {
            Log.Info("Getting graphics card view models.");
            return lazyGraphicsCardViewModels.Value;
        }

        public void SetDecodingGraphicsCard(GraphicsCard graphicsCard)
        {
            Parameter.RequiresNotNull(graphicsCard, "graphicsCard");
            Log.Info("Selected hardware decoding graphics card: {0}", graphicsCard);
            selectedDecodingCardAdapterId = graphicsCard.AdapterId;
            hardwareDecodingSetting.Value = new HardwareDecodingSerializable
            {
                IsEnabled = isHardwareDecodingEnabled,
                AdapterId = selectedDecodingCardAdapterId
            };
        }

        private async Task<IEnumerable<GraphicsCardViewModel>> ListGraphicsCardViewModelsAsync()
        {
            var graphicsCards = await GetUniqueGraphicsCardsAsync();
            var cardList = new List<GraphicsCard>(graphicsCards);
            var sorter = new GraphicsCardSorter();
            // Negating the comparison reverses the sorter's order, so the card GraphicsCardSorter
            // ranks highest comes first and becomes the fallback default.
            cardList.Sort((x, y) => -1 * sorter.Compare(x, y));
            var viewModels = CreateGraphicsCardViewModels(cardList);
            return SetDefaultSelection(viewModels);
        }

        private async Task<IEnumerable<GraphicsCard>> GetUniqueGraphicsCardsAsync()
        {
            var graphicsCards = await graphicsCardService.GetGraphicsCardsAsync();
            var list = new List<GraphicsCard>();
            foreach (var item in graphicsCards)
            {
                // Keeps the first card seen for each adapter id; for ids 1, 2, 1 the result is the
                // first card 1, then card 2, in their original order.
                if (!list.Exists(item2 => item2.AdapterId == item.AdapterId))
                {
                    list.Add(item);
                }
            }
            return list.AsEnumerable();
        }

        private IEnumerable<GraphicsCardViewModel> CreateGraphicsCardViewModels(IEnumerable<GraphicsCard> graphicsCards)
        {
            bool isFirstViewModel = true;

            foreach (var card in graphicsCards)
            {
                // Only the first card in sorted order gets true for the first-flag. The iterator
                // is lazy, and SetDefaultSelection materialises it once so the same instances keep
                // their IsSelected state.
                yield return new GraphicsCardViewModel(isFirstViewModel, card, this);
                isFirstViewModel = false;
            }
        }

        private IEnumerable<GraphicsCardViewModel> SetDefaultSelection(IEnumerable<GraphicsCardViewModel> graphicsCardViewModels)
        {
            var list = graphicsCardViewModels.ToList();

            if (!list.Any())
            {
                return list;
            }

            // Prefers the card that matches the saved adapter id; if the saved id is 7 and no card
            // has it, the first card in sorted order is chosen.
            var defaultCard = list.FirstOrDefault(card => card.Id == selectedDecodingCardAdapterId) ?? list.First();
            defaultCard.IsSelected = true;

            // Updates only the in-memory id; the setting is rewritten on the next flag or card
            // change.
            selectedDecodingCardAdapterId = defaultCard.Id;
            return list;
        }
    }
}
