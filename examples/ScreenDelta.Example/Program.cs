// Joins the services as the program would and runs each job once on the files given:
//   ScreenDelta.Example OUTPUT_FOLDER [--key KEY] FILE...   (PDFs by their .pdf extension, the rest as images)
using ScreenDelta.Models;
using ScreenDelta.Services;

// Exit codes are 2 for missing arguments, 1 for any exception, and 0 on success.
if (args.Length == 0)
{
    Console.Error.WriteLine("usage: ScreenDelta.Example OUTPUT_FOLDER [--key KEY] FILE...");
    return 2;
}

try
{
    string outputFolder = args[0];
    string? key = null;
    var files = new List<string>();
    // "--key" takes the next argument as the key. For example, "out --key ABC a.pdf" gives key ABC
    // and files [a.pdf]. A trailing "--key" that has no value is kept as a file name, and since it
    // has no .pdf extension it goes to images.
    for (int i = 1; i < args.Length; i++)
    {
        if (args[i] == "--key" && i + 1 < args.Length) key = args[++i];
        else files.Add(args[i]);
    }
    var pdfs = files.Where(IsPdf).ToList();
    var images = files.Where(f => !IsPdf(f)).ToList();

    var license = LicenseService.CreateDefault();
    var settings = new SettingsService();
    settings.Load();
    var imageSets = new ImageSetService(settings);
    var pdfImport = new PdfImportService(imageSets, new ProjectService());
    var imageProcessing = new ImageProcessingService();
    var markup = new MarkupService(imageProcessing);
    var presets = new PresetService();
    presets.Load();

    var status = license.GetStatus();
    Console.WriteLine($"License: {status.State}, {status.DaysRemaining} days left");
    // Activation runs only when a key was given, and the status is read again so the printed state
    // reflects the activation.
    if (key != null)
    {
        bool activated = license.TryActivate(key, out string message);
        status = license.GetStatus();
        Console.WriteLine($"Activate: {activated}: {message}");
        Console.WriteLine($"License: {status.State}, {status.DaysRemaining} days left");
    }

    foreach (var pdf in pdfs)
        Console.WriteLine($"{pdf}: {pdfImport.GetPageCount(pdf)} pages");

    // A given image file takes priority as the markup base. The ??= below falls back to the first
    // imported page image only when no image files were passed.
    string? markupBase = images.FirstOrDefault();
    // One PDF becomes a review project. Two or more PDFs become a comparison of the first two, and
    // any further PDFs only get their page count printed above.
    if (pdfs.Count == 1)
    {
        var review = await pdfImport.ImportPdfAsReviewProjectAsync(pdfs[0], "");
        Console.WriteLine($"Review project: {review.Name}");
        PrintItems("", review.SourceSet);
        markupBase ??= review.SourceSet.Items.FirstOrDefault()?.ImagePath;
    }
    else if (pdfs.Count >= 2)
    {
        var comparison = await pdfImport.ImportPdfPairAsComparisonProjectAsync(pdfs[0], pdfs[1], "");
        Console.WriteLine($"Comparison project: {comparison.Name}");
        PrintItems("A ", comparison.SetA);
        PrintItems("B ", comparison.SetB);
        markupBase ??= comparison.SetA.Items.FirstOrDefault()?.ImagePath;
    }

    if (images.Count > 0)
    {
        var set = await imageSets.CreateSetFromImagesAsync("Example images", images);
        await imageSets.SaveSetAsync(set);
        PrintItems("Set ", set);
        foreach (var saved in imageSets.GetSavedSets())
            Console.WriteLine($"Saved set: {saved.Name} ({saved.Items.Count} items, {saved.CreatedAt:yyyy-MM-dd HH:mm:ss}, {saved.Id})");
    }

    if (markupBase != null)
    {
        int width, height;
        // The base image is loaded only to read its size and is disposed before rendering. The
        // sample markup scales to that size, so a 1000x800 image puts the rectangle at (50, 40),
        // sized 400x240.
        using (var baseImage = imageProcessing.LoadBitmap(markupBase))
            (width, height) = (baseImage.Width, baseImage.Height);
        string markupPath = Path.Combine(outputFolder, "markup.png");
        markup.SaveRenderedMarkup(markupBase, CreateSampleMarkup(width, height), markupPath);
        Console.WriteLine($"Markup: {markupPath}");
    }

    presets.AddPreset(new CapturePreset());
    Console.WriteLine($"Presets: {presets.Presets.Count}");

    // Split('\n')[0] prints only the first line of each document, or the whole text when it has no
    // newline.
    foreach (var kind in Enum.GetValues<LegalDocumentKind>())
        Console.WriteLine($"{LegalDocuments.GetTitle(kind)}: {LegalDocuments.Load(kind).Split('\n')[0]}");
    return 0;
}
catch (Exception ex)
{
    Console.Error.WriteLine(ex.Message);
    return 1;
}

// The extension compare ignores case, so "A.PDF" counts as a PDF, while "a.pdf.bak" does not.
static bool IsPdf(string file) => Path.GetExtension(file).Equals(".pdf", StringComparison.OrdinalIgnoreCase);

static void PrintItems(string prefix, ImageSet set)
{
    foreach (var item in set.Items)
        Console.WriteLine($"  {prefix}{item.Title}: {item.ImagePath} (thumbnail {item.ThumbnailPath})");
}

// One object of each kind, laid out over a base image of the given size.
static MarkupDocument CreateSampleMarkup(int w, int h) => new()
{
    Objects =
    {
        new() { Type = MarkupObjectType.BlurMosaic, X = w * 0.55, Y = h * 0.55, Width = w * 0.4, Height = h * 0.4, BlurRadius = 25 },
        new() { Type = MarkupObjectType.Rectangle, X = w * 0.05, Y = h * 0.05, Width = w * 0.4, Height = h * 0.3, StrokeColor = "#FF0000", StrokeWidth = 4, FillColor = "#400000FF" },
        new() { Type = MarkupObjectType.Arrow, StartX = w * 0.1, StartY = h * 0.9, EndX = w * 0.45, EndY = h * 0.55, StrokeColor = "#00A000", StrokeWidth = 4 },
        new()
        {
            Type = MarkupObjectType.Freehand, StrokeColor = "#FF8000", StrokeWidth = 3,
            Points = { new(w * 0.55, h * 0.1), new(w * 0.65, h * 0.3), new(w * 0.75, h * 0.1), new(w * 0.85, h * 0.3) },
        },
        new() { Type = MarkupObjectType.Text, X = w * 0.55, Y = h * 0.38, Text = "ScreenDelta", FontSize = 14, StrokeColor = "#FFFFFF" },
        new() { Type = MarkupObjectType.NumberMarker, X = w * 0.25, Y = h * 0.5, Number = 1, FontSize = 14 },
    },
};
