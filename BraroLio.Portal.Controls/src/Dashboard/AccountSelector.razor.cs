using Microsoft.AspNetCore.Components;
using BraroLio.Portal.Controls.ViewModels.Dashboard;

namespace BraroLio.Portal.Controls.Dashboard
{
    public partial class AccountSelector
    {
        [Parameter]
        public AccountItemViewModel[] DataList { get; set; } = Array.Empty<AccountItemViewModel>();

        [Parameter]
        public Func<string, Task<IEnumerable<AccountItemViewModel>>> SearchFunc { get; set; }

        [Parameter]
        public EventCallback<AccountItemViewModel> AutocompleteValueChanged { get; set; }

        [Parameter]
        public bool ShowAddress { get; set; }

        [Parameter]
        public AccountItemViewModel Value { get; set; }

        [Parameter]
        public bool ShowSiteCode { get; set; } = true;

        [Parameter]
        public bool ShowAccountName { get; set; } = true;

        private bool _textChanging = false;
        private string _searchString = string.Empty;
        private int _maxLevel = 0;
        /// <summary>
        /// The last account number recorded by this AccountSelector instance; Reset clears it.
        /// </summary>
        private string _selectedAccount = string.Empty;
        private Dictionary<int, int> _fontWeightMapping = new Dictionary<int, int>();
        
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            // Once the user has typed, parameter updates no longer overwrite Value or the text
            // until Reset is called.
            if (_textChanging) return;

            // Only reacts when the incoming account number differs from the last one recorded.
            if (_selectedAccount != Value?.AccountNumber)
            {
                if (Value == null)
                {
                    // Preselects the first account. With an empty or null DataList, Value stays
                    // null and the recorded number becomes "".
                    Value = DataList?.FirstOrDefault();
                }
                else
                {
                    _searchString = Value.AccountNumber ?? $"";
                }
                _selectedAccount = Value?.AccountNumber ?? "";
            }
        }
        
        /// <summary>
        /// Wired to OnInternalInputChanged, so this runs on every keystroke, not only on blur.
        /// </summary>
        private void OnBlur()
        {
            _textChanging = true;
        }

        public void AccountChanged(AccountItemViewModel customerItem)
        {
            Value = customerItem;
            _searchString = customerItem.AccountNumber;

            AutocompleteValueChanged.InvokeAsync(customerItem);
        }

        private async Task<IEnumerable<AccountItemViewModel>> SearchAccount(string value, CancellationToken token)
        {
            _searchString = value;
            
            // Renders the typed text before awaiting the search.
            StateHasChanged();

            var result = await SearchFunc(value);

            // Materialised once so Max and the returned list do not enumerate the search result
            // twice.
            var items = result as AccountItemViewModel[] ?? result.ToArray();
            
            // Find the maximum node level
            _maxLevel = items.Any() ? items.Max(item => item.NodeLevel) : 0;
            
            // Generate the mapping of node levels to font weights
            _fontWeightMapping = GetFontWeightMapping(_maxLevel);
            
            return items;
        }

        public void Reset()
        {
            _textChanging = false;
            _selectedAccount = string.Empty;
        }

        // Define the font weight mappings
        private Dictionary<int, int> GetFontWeightMapping(int maxLevel)
        {
            // List of all possible font weights (bold to thin)
            var fontWeights = new List<int> { 900, 800, 700, 600, 400 };

            // Generate a list of node levels from 0 to maxLevel
            var nodeLevels = Enumerable.Range(0, maxLevel + 1).ToList();

            // Determine the number of remaining font weights
            int remainingWeightsCount = fontWeights.Count - nodeLevels.Count;

            // Skip the most bold entries in fontWeights
            var remainingWeights = fontWeights.Skip(remainingWeightsCount).ToList();

            // Map the node levels to the remaining font weights
            var mapping = new Dictionary<int, int>();
            // For example, with maxLevel 2 the count is 5 - 3 = 2, so levels 0, 1 and 2 get 700,
            // 600 and 400. Above level 4 the count goes negative, Skip keeps all five weights, and
            // every level from 4 down gets 400.
            for (int i = 0; i < nodeLevels.Count; i++)
            {
                mapping[nodeLevels[i]] = remainingWeights[Math.Min(i, remainingWeights.Count - 1)];
            }

            return mapping;
        }

        // Function to get the font weight based on the node level
        private int GetFontWeight(int nodeLevel)
        {
            // Levels missing from the mapping use the deepest level's weight.
            return _fontWeightMapping.ContainsKey(nodeLevel) ? _fontWeightMapping[nodeLevel] : _fontWeightMapping[_maxLevel];
        }
    }
}
