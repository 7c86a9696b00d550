/*
 * Wraps one HttpClient for a pharmacy back-end REST API and a separate AI report service.
 * LoginAsync obtains a bearer token and stores it in _token, and SetToken can also set it. Every
 * data call then checks that token and goes through SendAuthorizedGetWithProgressAsync or
 * SendAuthorizedPostAsync, which attach the token, log the exchange and map outcomes to
 * exceptions. Non-success statuses become HttpRequestException, and a 401 becomes
 * UnauthorizedAccessException after clearing the token. Network failures and timeouts are wrapped
 * by WrapNetworkError. Each public method then deserializes the body with JsonOptions and turns
 * any parse failure into an HttpRequestException, so callers mostly handle those two exception
 * types plus argument and no-token errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Электронная_Фармация.Classes
{
    /// <summary>
    /// Holds the session token as mutable instance state with no locking, so concurrent calls on
    /// one instance all share it and all see it cleared after a 401.
    /// </summary>
    public class ApiClient
    {
        /// <summary>
        /// One client per ApiClient instance, reused for every request including the AI service
        /// calls.
        /// </summary>
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Fixed at construction, so switching servers means creating a new ApiClient.
        /// </summary>
        private readonly string _baseUrl;
        /// <summary>
        /// Null means not logged in. It is set by a successful login or by SetToken, and reset to
        /// null whenever an authorized request returns 401.
        /// </summary>
        private string _token;

        /// <summary>
        /// With no naming policy, JSON property names are matched exactly as the DTO members
        /// declare them, including any attributes they carry, and matching stays case-sensitive.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = null
        };

        /// <summary>
        /// A null baseUrl falls back to the configured default, and either value is passed through
        /// AppConfig.NormalizeApiBaseUrl before use.
        /// </summary>
        public ApiClient(string baseUrl = null)
        {
            _baseUrl = AppConfig.NormalizeApiBaseUrl(baseUrl ?? AppConfig.ApiBaseUrl);
            // A request that runs past 120 seconds ends in a TaskCanceledException, which the send
            // helpers wrap as a network error.
            _httpClient = new HttpClient
            {
                Timeout = TimeSpan.FromSeconds(120)
            };
            AppDebugLog.Info("ApiClient", $"Создан клиент. BaseUrl={_baseUrl}, Timeout={_httpClient.Timeout.TotalSeconds}s");
        }

        public string BaseUrl => _baseUrl;

        /// <summary>
        /// Returns the token and also stores it in _token, so no separate SetToken call is needed
        /// after a successful login.
        /// </summary>
        public async Task<string> LoginAsync(string username, string password)
        {
            var request = new LoginRequest
            {
                Username = username,
                Password = password
            };

            var path = "/auth/login";
            var fullUrl = BuildFullUrl(path);
            var json = JsonSerializer.Serialize(request, JsonOptions);
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();

            // Only the username goes into the log. The serialized body containing the password is
            // never logged.
            AppDebugLog.ApiRequest("POST", fullUrl, null, $"username={username}");

            try
            {
                using (var httpRequest = new HttpRequestMessage(HttpMethod.Post, fullUrl))
                {
                    httpRequest.Content = new StringContent(json, Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await _httpClient.SendAsync(httpRequest);
                    string responseBody = await response.Content.ReadAsStringAsync();
                    stopwatch.Stop();

                    // A success body is replaced by a placeholder in the log because it carries
                    // the token. An error body is logged in full.
                    AppDebugLog.ApiResponse("POST", fullUrl, (int)response.StatusCode, stopwatch.ElapsedMilliseconds,
                        response.IsSuccessStatusCode ? "(тело ответа скрыто)" : responseBody);

                    // ParseLoginResponse decides success or failure and may throw
                    // UnauthorizedAccessException or HttpRequestException from inside this try.
                    return ParseLoginResponse(response, responseBody);
                }
            }
            catch (HttpRequestException ex) when (!ex.Message.StartsWith("Ошибка HTTP") && ex.TargetSite?.Name != nameof(ParseLoginResponse))
            {
                stopwatch.Stop();
                AppDebugLog.ApiFailure("POST", fullUrl, stopwatch.ElapsedMilliseconds, ex);
                throw WrapNetworkError(ex, "авторизацию");
            }
            catch (TaskCanceledException ex)
            {
                stopwatch.Stop();
                AppDebugLog.ApiFailure("POST", fullUrl, stopwatch.ElapsedMilliseconds, ex);
                throw WrapNetworkError(ex, "авторизацию");
            }
            catch (Exception ex)
            {
                stopwatch.Stop();
                // Errors already produced by ParseLoginResponse pass through as they are. Anything
                // else, such as an unexpected runtime exception, is turned into an
                // HttpRequestException that names the server.
                if (ex is UnauthorizedAccessException || ex is HttpRequestException)
                {
                    AppDebugLog.ApiFailure("POST", fullUrl, stopwatch.ElapsedMilliseconds, ex);
                    throw;
                }

                AppDebugLog.ApiFailure("POST", fullUrl, stopwatch.ElapsedMilliseconds, ex);
                throw new HttpRequestException($"Ошибка при авторизации ({_baseUrl}): {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Whitespace-only or empty input is stored as null, so IsAuthenticated then reports false
        /// instead of accepting a blank token.
        /// </summary>
        public void SetToken(string token)
        {
            _token = string.IsNullOrWhiteSpace(token) ? null : token;
            AppDebugLog.Info("ApiClient", $"Токен установлен: {AppDebugLog.MaskToken(_token)}");
        }

        public string Token => _token;

        public bool IsAuthenticated => !string.IsNullOrEmpty(_token);

        /// <summary>
        /// Every filter is optional, and a parameter is omitted from the query when it is unset.
        /// Passing transferProgress switches to the streaming path, but both paths end in the same
        /// GET helper.
        /// </summary>
        public async Task<PriceSummaryResponse> GetPriceSummaryAsync(
            string supplierId = null,
            string regionId = null,
            string q = null,
            int? limit = null,
            int? offset = null,
            IProgress<HttpTransferProgress> transferProgress = null)
        {
            EnsureAuthenticated();

            var query = new List<string>();
            // supplierId and regionId are only skipped when null or empty, so a whitespace-only
            // value is still sent. q is skipped when whitespace-only.
            if (!string.IsNullOrEmpty(supplierId))
                query.Add($"supplier_id={Uri.EscapeDataString(supplierId)}");
            if (!string.IsNullOrEmpty(regionId))
                query.Add($"region_id={Uri.EscapeDataString(regionId)}");
            if (!string.IsNullOrWhiteSpace(q))
                query.Add($"q={Uri.EscapeDataString(q)}");
            // limit and offset are sent whenever they have a value, including 0. For example,
            // supplierId "A B" and limit 50 give "?supplier_id=A%20B&limit=50".
            if (limit.HasValue)
                query.Add($"limit={limit.Value}");
            if (offset.HasValue)
                query.Add($"offset={offset.Value}");

            var path = "/api/supplier-prices/summary";
            if (query.Count > 0)
                path += "?" + string.Join("&", query);

            string responseBody = transferProgress == null
                ? await SendAuthorizedGetAsync(path, "загрузку прайса")
                : await SendAuthorizedGetWithProgressAsync(path, "загрузку прайса", transferProgress);
            try
            {
                // The JSON can deserialize to null, for example a literal null body. In that case
                // the log shows 0 positions and null is returned to the caller.
                var response = JsonSerializer.Deserialize<PriceSummaryResponse>(responseBody, JsonOptions);
                AppDebugLog.Info("ApiClient", $"Прайс получен: {response?.Summary?.Count ?? 0} позиций");
                return response;
            }
            catch (Exception ex)
            {
                AppDebugLog.Error("ApiClient", "Не удалось разобрать ответ прайса", ex);
                throw new HttpRequestException($"Некорректный ответ сервера при загрузке прайса: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Accepts either a bare JSON array or a wrapper object, as handled by DeserializeBuyers.
        /// </summary>
        public async Task<List<BuyerDto>> GetBuyersAsync()
        {
            EnsureAuthenticated();

            string responseBody = await SendAuthorizedGetAsync("/api/buyers", "загрузку покупателей");
            return DeserializeBuyers(responseBody);
        }

        public async Task<BuyerDto> GetBuyerByIdAsync(string buyerId)
        {
            EnsureAuthenticated();

            // The ID is validated and then trimmed before escaping, so surrounding spaces never
            // reach the URL path.
            if (string.IsNullOrWhiteSpace(buyerId))
                throw new ArgumentException("Не указан buyer_id.", nameof(buyerId));

            string path = $"/api/buyers/{Uri.EscapeDataString(buyerId.Trim())}";
            string responseBody = await SendAuthorizedGetAsync(path, "загрузку покупателя");
            try
            {
                return JsonSerializer.Deserialize<BuyerDto>(responseBody, JsonOptions);
            }
            catch (Exception ex)
            {
                AppDebugLog.Error("ApiClient", "Не удалось разобрать покупателя", ex);
                throw new HttpRequestException($"Некорректный ответ сервера при загрузке покупателя: {ex.Message}", ex);
            }
        }

        public async Task<List<BuyerPriceListAssignmentDto>> GetBuyerPriceListsAsync(string buyerId)
        {
            EnsureAuthenticated();

            if (string.IsNullOrWhiteSpace(buyerId))
                throw new ArgumentException("Не указан buyer_id.", nameof(buyerId));

            string path = $"/api/buyers/{Uri.EscapeDataString(buyerId.Trim())}/price-lists";
            string responseBody = await SendAuthorizedGetAsync(path, "загрузку назначений прайсов покупателя");
            return DeserializeBuyerPriceLists(responseBody);
        }

        public async Task<List<PriceListDto>> GetPriceListsAsync()
        {
            EnsureAuthenticated();

            string responseBody = await SendAuthorizedGetAsync("/api/price-lists", "загрузку прайс-листов");
            return DeserializePriceLists(responseBody);
        }

        /// <summary>
        /// The price list ID travels as a query parameter, not as a path segment as in the buyer
        /// endpoints.
        /// </summary>
        public async Task<List<PriceListRegionDto>> GetPriceListRegionsAsync(string priceListId)
        {
            EnsureAuthenticated();

            if (string.IsNullOrWhiteSpace(priceListId))
                throw new ArgumentException("Не указан price_list_id.", nameof(priceListId));

            string path = "/api/sc/price-list-regions?price_list_id="
                + Uri.EscapeDataString(priceListId.Trim());
            string responseBody = await SendAuthorizedGetAsync(path, "загрузку региональных наценок прайса");
            return DeserializePriceListRegions(responseBody);
        }

        /// <summary>
        /// Parses once with JsonDocument only to look at the root kind; malformed JSON throws there
        /// and is reported as an invalid response. A root array is deserialized directly. Any other
        /// root is read as a wrapper, with Buyers taking priority over Items and an empty list when
        /// neither is present.
        /// </summary>
        private static List<BuyerDto> DeserializeBuyers(string responseBody)
        {
            try
            {
                using (JsonDocument document = JsonDocument.Parse(responseBody))
                {
                    if (document.RootElement.ValueKind == JsonValueKind.Array)
                        return JsonSerializer.Deserialize<List<BuyerDto>>(responseBody, JsonOptions) ?? new List<BuyerDto>();

                    var wrapper = JsonSerializer.Deserialize<BuyersResponse>(responseBody, JsonOptions);
                    return wrapper?.Buyers ?? wrapper?.Items ?? new List<BuyerDto>();
                }
            }
            catch (Exception ex)
            {
                AppDebugLog.Error("ApiClient", "Не удалось разобрать список покупателей", ex);
                throw new HttpRequestException($"Некорректный ответ сервера при загрузке покупателей: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Same array-or-wrapper handling as DeserializeBuyers, but here Items is checked before
        /// PriceLists.
        /// </summary>
        private static List<BuyerPriceListAssignmentDto> DeserializeBuyerPriceLists(string responseBody)
        {
            try
            {
                using (JsonDocument document = JsonDocument.Parse(responseBody))
                {
                    if (document.RootElement.ValueKind == JsonValueKind.Array)
                        return JsonSerializer.Deserialize<List<BuyerPriceListAssignmentDto>>(responseBody, JsonOptions)
                            ?? new List<BuyerPriceListAssignmentDto>();

                    var wrapper = JsonSerializer.Deserialize<BuyerPriceListsResponse>(responseBody, JsonOptions);
                    return wrapper?.Items ?? wrapper?.PriceLists ?? new List<BuyerPriceListAssignmentDto>();
                }
            }
            catch (Exception ex)
            {
                AppDebugLog.Error("ApiClient", "Не удалось разобрать назначения прайсов покупателя", ex);
                throw new HttpRequestException(
                    $"Некорректный ответ сервера при загрузке назначений прайсов: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Same array-or-wrapper handling, with PriceLists checked before Items and an empty list
        /// when neither is present.
        /// </summary>
        private static List<PriceListDto> DeserializePriceLists(string responseBody)
        {
            try
            {
                using (JsonDocument document = JsonDocument.Parse(responseBody))
                {
                    if (document.RootElement.ValueKind == JsonValueKind.Array)
                        return JsonSerializer.Deserialize<List<PriceListDto>>(responseBody, JsonOptions)
                            ?? new List<PriceListDto>();

                    var wrapper = JsonSerializer.Deserialize<PriceListsResponse>(responseBody, JsonOptions);
                    return wrapper?.PriceLists ?? wrapper?.Items ?? new List<PriceListDto>();
                }
            }
            catch (Exception ex)
            {
                AppDebugLog.Error("ApiClient", "Не удалось разобрать прайс-листы", ex);
                throw new HttpRequestException($"Некорректный ответ сервера при загрузке прайс-листов: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Only a root array is accepted. A valid JSON object or scalar yields an empty list rather
        /// than an error, while malformed JSON is still reported as an invalid response.
        /// </summary>
        private static List<PriceListRegionDto> DeserializePriceListRegions(string responseBody)
        {
            try
            {
                using (JsonDocument document = JsonDocument.Parse(responseBody))
                {
                    if (document.RootElement.ValueKind == JsonValueKind.Array)
                        return JsonSerializer.Deserialize<List<PriceListRegionDto>>(responseBody, JsonOptions)
                            ?? new List<PriceListRegionDto>();
                }

                return new List<PriceListRegionDto>();
            }
            catch (Exception ex)
            {
                AppDebugLog.Error("ApiClient", "Не удалось разобрать региональные наценки прайса", ex);
                throw new HttpRequestException(
                    $"Некорректный ответ сервера при загрузке региональных наценок: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Builds invoices from placed orders. It fetches up to 200 orders with status "Placed"
        /// starting at offset 0, then requests each order's detail one at a time, so N orders cost
        /// N+1 sequential requests. Details that deserialize to null are skipped, and any failing
        /// request aborts the whole call. The auth check happens inside GetBuyerOrdersAsync.
        /// </summary>
        public async Task<List<InvoiceApiItem>> GetInvoicesAsync()
        {
            var orders = await GetBuyerOrdersAsync(status: "Placed", limit: 200, offset: 0);
            var result = new List<InvoiceApiItem>();
            foreach (var listItem in orders)
            {
                var detail = await GetBuyerOrderByIdAsync(listItem.OrderID);
                if (detail != null)
                    result.Add(InvoiceApiItem.FromBuyerOrder(detail));
            }
            AppDebugLog.Info("ApiClient", $"Накладные (через buyer/orders) получены: {result.Count} шт.");
            return result;
        }

        /// <summary>
        /// Non-positive limit or offset is left out of the query, so the defaults send limit=200
        /// and no offset at all.
        /// </summary>
        public async Task<List<BuyerOrderListItemDto>> GetBuyerOrdersAsync(
            string status = null, int limit = 200, int offset = 0)
        {
            EnsureAuthenticated();

            var query = new List<string>();
            if (!string.IsNullOrWhiteSpace(status))
                query.Add($"status={Uri.EscapeDataString(status)}");
            if (limit > 0)
                query.Add($"limit={limit}");
            if (offset > 0)
                query.Add($"offset={offset}");

            var path = "/api/buyer/orders";
            if (query.Count > 0)
                path += "?" + string.Join("&", query);

            string responseBody = await SendAuthorizedGetAsync(path, "загрузку заказов");
            try
            {
                var response = JsonSerializer.Deserialize<BuyerOrdersResponse>(responseBody, JsonOptions);
                // A null body or missing Orders property gives an empty list, not null.
                return response?.Orders ?? new List<BuyerOrderListItemDto>();
            }
            catch (Exception ex)
            {
                AppDebugLog.Error("ApiClient", "Не удалось разобрать список заказов", ex);
                throw new HttpRequestException($"Некорректный ответ сервера при загрузке заказов: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Only the date parts go into the query, so the time of day in from and to is dropped. For
        /// example, 2-digit month and day formatting turns 5 March into -03-05.
        /// </summary>
        public async Task<List<BuyerReportLineDto>> GetBuyerReportAsync(DateTime from, DateTime to)
        {
            EnsureAuthenticated();

            string path = $"/api/buyer/report?date_from={from:yyyy-MM-dd}&date_to={to:yyyy-MM-dd}";
            string responseBody = await SendAuthorizedGetAsync(path, "формирование отчёта");
            try
            {
                var response = JsonSerializer.Deserialize<BuyerReportResponse>(responseBody, JsonOptions);
                return response?.Lines ?? new List<BuyerReportLineDto>();
            }
            catch (Exception ex)
            {
                AppDebugLog.Error("ApiClient", "Не удалось разобрать отчёт", ex);
                throw new HttpRequestException($"Некорректный ответ сервера при формировании отчёта: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Calls the AI service at AppConfig.AiBaseUrl rather than _baseUrl, and sends the session
        /// token inside the JSON body instead of an Authorization header. The call does not retry,
        /// and a 401 here does not clear _token.
        /// </summary>
        public async Task<AiReportResult> GenerateAiReportAsync(string prompt, string format = "docx")
        {
            EnsureAuthenticated();

            if (string.IsNullOrWhiteSpace(prompt))
                throw new ArgumentException("Пустой запрос для ИИ.", nameof(prompt));

            string baseDir = AppConfig.AiBaseUrl.TrimEnd('/');
            // Trimming trailing slashes and adding exactly one makes "generate" resolve under the
            // last path segment of the AI base instead of replacing it.
            string fullUrl = new Uri(new Uri(baseDir + "/"), "generate").ToString();
            var request = new AiReportRequest
            {
                Prompt = prompt,
                Token = _token,
                Format = format
            };
            string body = JsonSerializer.Serialize(request, JsonOptions);
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            AppDebugLog.ApiRequest("POST", fullUrl, null, $"ai prompt len={prompt.Length}, format={format}");

            try
            {
                using (var httpRequest = new HttpRequestMessage(HttpMethod.Post, fullUrl))
                {
                    httpRequest.Content = new StringContent(body, Encoding.UTF8, "application/json");
                    HttpResponseMessage response = await _httpClient.SendAsync(httpRequest);
                    stopwatch.Stop();

                    // An error body is read as text and its "Error" field, when it parses, becomes
                    // the message. Otherwise the raw text is used.
                    if (!response.IsSuccessStatusCode)
                    {
                        string errText = await response.Content.ReadAsStringAsync();
                        AppDebugLog.ApiHttpError("POST", fullUrl, (int)response.StatusCode, errText, "ai-report");
                        var err = TryDeserializeError(errText);
                        throw new HttpRequestException(
                            $"ИИ-сервис вернул {(int)response.StatusCode}: {err?.Error ?? errText}");
                    }

                    byte[] content = await response.Content.ReadAsByteArrayAsync();
                    // Prefers the RFC 5987 filename* value, then the plain filename. With neither
                    // present, the name is chosen by format: "xlsx" gives the .xlsx default and
                    // any other value gives the .docx default.
                    string fileName = response.Content.Headers.ContentDisposition?.FileNameStar
                        ?? response.Content.Headers.ContentDisposition?.FileName
                        ?? (format == "xlsx" ? "Отчёт.xlsx" : "Отчёт.docx");
                    // Strips surrounding quotes that a filename parameter can keep after header
                    // parsing.
                    fileName = fileName.Trim('"');

                    AppDebugLog.ApiResponse("POST", fullUrl, (int)response.StatusCode,
                        stopwatch.ElapsedMilliseconds, $"ai file={fileName}, {content.Length} bytes");

                    return new AiReportResult
                    {
                        Content = content,
                        FileName = fileName
                    };
                }
            }
            catch (HttpRequestException)
            {
                throw;
            }
            catch (Exception ex)
            {
                stopwatch.Stop();
                throw WrapNetworkError(ex, "формирование ИИ-отчёта");
            }
        }

        /// <summary>
        /// Like DeserializePriceListRegions, a non-array root yields an empty list, and only
        /// malformed JSON becomes an error.
        /// </summary>
        public async Task<List<BuyerLocationDto>> GetBuyerLocationsAsync()
        {
            EnsureAuthenticated();

            string responseBody = await SendAuthorizedGetAsync("/api/buyer/locations", "загрузку грузополучателей");
            try
            {
                using (JsonDocument document = JsonDocument.Parse(responseBody))
                {
                    if (document.RootElement.ValueKind == JsonValueKind.Array)
                        return JsonSerializer.Deserialize<List<BuyerLocationDto>>(responseBody, JsonOptions)
                            ?? new List<BuyerLocationDto>();
                }

                return new List<BuyerLocationDto>();
            }
            catch (Exception ex)
            {
                AppDebugLog.Error("ApiClient", "Не удалось разобрать грузополучателей", ex);
                throw new HttpRequestException($"Некорректный ответ сервера при загрузке грузополучателей: {ex.Message}", ex);
            }
        }

        public async Task<BuyerOrderDetailDto> GetBuyerOrderByIdAsync(string orderId)
        {
            EnsureAuthenticated();

            if (string.IsNullOrWhiteSpace(orderId))
                throw new ArgumentException("Не указан ID заказа.", nameof(orderId));

            // Unlike the buyer ID methods, the order ID is escaped without trimming.
            string path = $"/api/buyer/orders/{Uri.EscapeDataString(orderId)}";
            string responseBody = await SendAuthorizedGetAsync(path, "загрузку заказа");
            try
            {
                return JsonSerializer.Deserialize<BuyerOrderDetailDto>(responseBody, JsonOptions);
            }
            catch (Exception ex)
            {
                AppDebugLog.Error("ApiClient", $"Не удалось разобрать заказ {orderId}", ex);
                throw new HttpRequestException($"Некорректный ответ сервера при загрузке заказа: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// The request is serialized with the same exact-name options. The created order is
        /// whatever the response body deserializes to, which may be null.
        /// </summary>
        public async Task<BuyerOrderCreateResult> CreateBuyerOrderAsync(BuyerOrderRequest request)
        {
            EnsureAuthenticated();

            if (request == null)
                throw new ArgumentNullException(nameof(request));

            string body = JsonSerializer.Serialize(request, JsonOptions);
            string responseBody = await SendAuthorizedPostAsync("/api/buyer/orders", body, "создание заказа");
            try
            {
                return JsonSerializer.Deserialize<BuyerOrderCreateResult>(responseBody, JsonOptions);
            }
            catch (Exception ex)
            {
                AppDebugLog.Error("ApiClient", "Не удалось разобрать ответ создания заказа", ex);
                throw new HttpRequestException($"Некорректный ответ сервера при создании заказа: {ex.Message}", ex);
            }
        }

        public async Task<BuyerOrderDetailDto> PlaceBuyerOrderAsync(string orderId)
        {
            EnsureAuthenticated();

            if (string.IsNullOrWhiteSpace(orderId))
                throw new ArgumentException("Не указан ID заказа.", nameof(orderId));

            string path = $"/api/buyer/orders/{Uri.EscapeDataString(orderId)}/place";
            // Sends an empty string body labelled application/json. The server's reply is read as
            // the updated order detail.
            string responseBody = await SendAuthorizedPostAsync(path, string.Empty, "оформление заказа");
            try
            {
                return JsonSerializer.Deserialize<BuyerOrderDetailDto>(responseBody, JsonOptions);
            }
            catch (Exception ex)
            {
                AppDebugLog.Error("ApiClient", $"Не удалось разобрать ответ оформления заказа {orderId}", ex);
                throw new HttpRequestException($"Некорректный ответ сервера при оформлении заказа: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Called first by every authorized method, so a missing token fails before any URL is
        /// built or any network I/O happens.
        /// </summary>
        private void EnsureAuthenticated()
        {
            if (!IsAuthenticated)
            {
                var noAuth = new InvalidOperationException("Необходимо выполнить авторизацию перед запросом данных");
                AppDebugLog.Error("ApiClient", "Запрос без токена авторизации", noAuth);
                throw noAuth;
            }
        }

        /// <summary>
        /// A null progress makes the shared GET path skip progress reporting but still stream the
        /// body.
        /// </summary>
        private async Task<string> SendAuthorizedGetAsync(string path, string operationName)
        {
            return await SendAuthorizedGetWithProgressAsync(path, operationName, null);
        }

        /// <summary>
        /// Returns the body only for 2xx responses. A 401 clears _token and throws
        /// UnauthorizedAccessException. Any other status throws an HttpRequestException prefixed
        /// "Ошибка HTTP", which the filter below lets through unwrapped. Transport errors and
        /// timeouts are wrapped with the operation name.
        /// </summary>
        private async Task<string> SendAuthorizedPostAsync(string path, string requestBody, string operationName)
        {
            string fullUrl = BuildFullUrl(path);
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            // The request body is logged as sent, so anything the caller serializes into it
            // appears in the log.
            AppDebugLog.ApiRequest("POST", fullUrl, requestBody, $"token={AppDebugLog.MaskToken(_token)}");

            try
            {
                using (var httpRequest = new HttpRequestMessage(HttpMethod.Post, fullUrl))
                {
                    httpRequest.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _token);
                    httpRequest.Content = new StringContent(requestBody ?? string.Empty, Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await _httpClient.SendAsync(httpRequest);
                    string responseBody = await response.Content.ReadAsStringAsync();
                    stopwatch.Stop();

                    AppDebugLog.ApiResponse("POST", fullUrl, (int)response.StatusCode, stopwatch.ElapsedMilliseconds, responseBody);

                    if (response.IsSuccessStatusCode)
                        return responseBody;

                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // Clearing the token here makes every later call fail in
                        // EnsureAuthenticated until LoginAsync or SetToken runs again.
                        _token = null;
                        var unauthError = TryDeserializeError(responseBody);
                        string message = "Сессия истекла: " + (unauthError?.Error ?? "Необходимо войти заново");
                        AppDebugLog.ApiHttpError("POST", fullUrl, (int)response.StatusCode, responseBody, operationName);
                        throw new UnauthorizedAccessException(message);
                    }

                    var error = TryDeserializeError(responseBody);
                    string httpMessage = $"Ошибка HTTP {response.StatusCode}: {error?.Error ?? responseBody}";
                    AppDebugLog.ApiHttpError("POST", fullUrl, (int)response.StatusCode, responseBody, operationName);
                    throw new HttpRequestException(httpMessage);
                }
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (HttpRequestException ex) when (!ex.Message.StartsWith("Ошибка HTTP"))
            {
                stopwatch.Stop();
                AppDebugLog.ApiFailure("POST", fullUrl, stopwatch.ElapsedMilliseconds, ex);
                throw WrapNetworkError(ex, operationName);
            }
            catch (TaskCanceledException ex)
            {
                stopwatch.Stop();
                AppDebugLog.ApiFailure("POST", fullUrl, stopwatch.ElapsedMilliseconds, ex);
                throw WrapNetworkError(ex, operationName);
            }
        }

        /// <summary>
        /// ResponseHeadersRead makes SendAsync return once headers arrive, so the body is then
        /// streamed through ReadContentWithProgressAsync and progress can be reported while it
        /// downloads. Status handling matches SendAuthorizedPostAsync, except that here the catch
        /// order also rethrows status errors, and other exceptions are logged and rethrown
        /// unwrapped.
        /// </summary>
        private async Task<string> SendAuthorizedGetWithProgressAsync(
            string path,
            string operationName,
            IProgress<HttpTransferProgress> transferProgress)
        {
            string fullUrl = BuildFullUrl(path);
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            AppDebugLog.ApiRequest("GET", fullUrl, null, $"token={AppDebugLog.MaskToken(_token)}");

            try
            {
                using (var httpRequest = new HttpRequestMessage(HttpMethod.Get, fullUrl))
                {
                    httpRequest.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _token);

                    HttpResponseMessage response = await _httpClient.SendAsync(
                        httpRequest,
                        HttpCompletionOption.ResponseHeadersRead);
                    // The body is read fully before the status is checked, so error bodies are
                    // available for logging and for the Error field.
                    string responseBody = await ReadContentWithProgressAsync(response, transferProgress);
                    stopwatch.Stop();

                    AppDebugLog.ApiResponse("GET", fullUrl, (int)response.StatusCode, stopwatch.ElapsedMilliseconds, responseBody);

                    if (response.IsSuccessStatusCode)
                        return responseBody;

                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        _token = null;
                        var unauthError = TryDeserializeError(responseBody);
                        string message = "Сессия истекла: " + (unauthError?.Error ?? "Необходимо войти заново");
                        AppDebugLog.ApiHttpError("GET", fullUrl, (int)response.StatusCode, responseBody, operationName);
                        var ex = new UnauthorizedAccessException(message);
                        AppDebugLog.Error("ApiClient", message, ex);
                        throw ex;
                    }

                    var error = TryDeserializeError(responseBody);
                    string httpMessage = $"Ошибка HTTP {response.StatusCode}: {error?.Error ?? responseBody}";
                    AppDebugLog.ApiHttpError("GET", fullUrl, (int)response.StatusCode, responseBody, operationName);
                    var httpEx = new HttpRequestException(httpMessage);
                    AppDebugLog.Error("ApiClient", httpMessage, httpEx);
                    throw httpEx;
                }
            }
            catch (HttpRequestException ex) when (!ex.Message.StartsWith("Ошибка HTTP"))
            {
                stopwatch.Stop();
                AppDebugLog.ApiFailure("GET", fullUrl, stopwatch.ElapsedMilliseconds, ex);
                throw WrapNetworkError(ex, operationName);
            }
            catch (TaskCanceledException ex)
            {
                stopwatch.Stop();
                AppDebugLog.ApiFailure("GET", fullUrl, stopwatch.ElapsedMilliseconds, ex);
                throw WrapNetworkError(ex, operationName);
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (HttpRequestException)
            {
                throw;
            }
            catch (Exception ex)
            {
                stopwatch.Stop();
                AppDebugLog.ApiFailure("GET", fullUrl, stopwatch.ElapsedMilliseconds, ex);
                throw;
            }
        }

        /// <summary>
        /// Copies the stream into memory in 81920-byte reads and reports cumulative bytes after
        /// each read, with the total taken from Content-Length or null when it is absent. The final
        /// report sets the total to the received count when the length was unknown, so consumers
        /// can always show completion. For example, reads of 81920, 81920 and 36160 report 81920,
        /// 163840 and 200000, then 200000 of 200000. The bytes are decoded as UTF-8 whatever
        /// charset the response declares.
        /// </summary>
        private static async Task<string> ReadContentWithProgressAsync(
            HttpResponseMessage response,
            IProgress<HttpTransferProgress> transferProgress)
        {
            long? totalBytes = response.Content.Headers.ContentLength;
            using (Stream stream = await response.Content.ReadAsStreamAsync())
            using (MemoryStream memory = new MemoryStream())
            {
                byte[] buffer = new byte[81920];
                long received = 0;
                int read;
                // ConfigureAwait(false) lets the loop continue off the caller's context.
                // IProgress.Report on a Progress<T> still posts back to the context it was created
                // on.
                while ((read = await stream.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
                {
                    memory.Write(buffer, 0, read);
                    received += read;
                    transferProgress?.Report(new HttpTransferProgress(received, totalBytes));
                }

                transferProgress?.Report(new HttpTransferProgress(received, totalBytes ?? received));
                return Encoding.UTF8.GetString(memory.ToArray());
            }
        }

        /// <summary>
        /// Success requires a non-blank Token field in the body. It is then stored and returned. A
        /// 401 becomes UnauthorizedAccessException with the server's error text or a default
        /// message. Any other status becomes an HttpRequestException prefixed "Ошибка HTTP", which
        /// the catch filter in LoginAsync leaves unwrapped.
        /// </summary>
        private string ParseLoginResponse(HttpResponseMessage response, string responseBody)
        {
            if (response.IsSuccessStatusCode)
            {
                try
                {
                    var loginResponse = JsonSerializer.Deserialize<LoginResponse>(responseBody, JsonOptions);
                    if (loginResponse == null || string.IsNullOrWhiteSpace(loginResponse.Token))
                    {
                        var emptyTokenEx = new HttpRequestException($"Сервер {_baseUrl} вернул пустой токен авторизации");
                        AppDebugLog.Error("ApiClient", "Пустой токен в ответе логина", emptyTokenEx);
                        throw emptyTokenEx;
                    }

                    _token = loginResponse.Token;
                    AppDebugLog.Info("ApiClient", $"Авторизация успешна. token={AppDebugLog.MaskToken(_token)}");
                    return _token;
                }
                catch (HttpRequestException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    AppDebugLog.Error("ApiClient", "Не удалось разобрать ответ логина", ex);
                    throw new HttpRequestException($"Некорректный ответ сервера при авторизации: {ex.Message}", ex);
                }
            }

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                var errorResponse = TryDeserializeError(responseBody);
                string loginMessage = "Ошибка авторизации: " + (errorResponse?.Error ?? "Неверные учетные данные");
                AppDebugLog.ApiHttpError("POST", BuildFullUrl("/auth/login"), (int)response.StatusCode, responseBody, "login");
                var ex = new UnauthorizedAccessException(loginMessage);
                AppDebugLog.Error("ApiClient", loginMessage, ex);
                throw ex;
            }

            var loginError = TryDeserializeError(responseBody);
            string message = $"Ошибка HTTP {response.StatusCode}: {loginError?.Error ?? responseBody}";
            AppDebugLog.ApiHttpError("POST", BuildFullUrl("/auth/login"), (int)response.StatusCode, responseBody, "login");
            var httpEx = new HttpRequestException(message);
            AppDebugLog.Error("ApiClient", message, httpEx);
            throw httpEx;
        }

        /// <summary>
        /// Appending a slash to the base and trimming leading slashes from the path keeps relative
        /// resolution under the base path. For example, a base ending in segment v1 plus
        /// "/auth/login" resolves to v1/auth/login. Without the slash, Uri resolution would replace
        /// v1; with a leading slash, it would resolve from the host root. Any query string in the
        /// path is kept.
        /// </summary>
        private string BuildFullUrl(string path)
        {
            var baseUri = new Uri(_baseUrl + "/");
            return new Uri(baseUri, path.TrimStart('/')).ToString();
        }

        /// <summary>
        /// Returns null for blank or non-JSON bodies, and for a literal JSON null, so callers fall
        /// back to the raw body or a default message.
        /// </summary>
        private static ErrorResponse TryDeserializeError(string body)
        {
            if (string.IsNullOrWhiteSpace(body))
                return null;

            try
            {
                return JsonSerializer.Deserialize<ErrorResponse>(body, JsonOptions);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Adds the inner exception's message in parentheses only when it differs from the outer
        /// one, which avoids printing the same text twice. For example, an outer "An error
        /// occurred" with inner "No such host" gives "...Сервер: base (No such host). An error
        /// occurred". The original exception is kept as InnerException.
        /// </summary>
        private HttpRequestException WrapNetworkError(Exception ex, string operation)
        {
            string detail = ex.InnerException != null && ex.InnerException.Message != ex.Message
                ? $" ({ex.InnerException.Message})"
                : string.Empty;

            return new HttpRequestException(
                $"Не удалось выполнить {operation}. Сервер: {_baseUrl}{detail}. {ex.Message}", ex);
        }
    }
}
