// Example host: does the part of the microscope acquisition host (not to be had) that loads the
// plug-in. It creates Fenvaza with a console logger, creates a dataset, sets it up, acquires once
// (with the image file given as first argument as input image, if any), prints the results and
// disposes the Fenvaza, which saves its state to fdisettings.xml in the working folder.
using System;
using System.Linq;
using Fenvaza.Interface.ApplicationLogger;
using Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel;

class ConsoleLogger : IApplicationLogger
{
    public void LogInfo(string message, string details = null) => Console.WriteLine("[info] " + message);

    public void LogError(string message, Exception exception) => Console.WriteLine($"[error] {message}: {exception}");
}

static class Program
{
    static void Main(string[] args)
    {
        var fenvaza = new Fenvaza.Simulator.FenvazaModel.Fenvaza.Fenvaza(new ConsoleLogger());
        Console.WriteLine($"Restored datasets: {fenvaza.Datasets.Count}");

        var dataset = fenvaza.CreateDataset(Environment.CurrentDirectory);
        var setupResults = dataset.Setup();
        Console.WriteLine($"Setup: horizontal field width {setupResults.ImageHorizontalFieldWidthMeters} m, " +
                          $"resolution {setupResults.ResolutionWidth}x{setupResults.ResolutionHeight}");

        dataset.Acquire(new AcquisitionParameters { InputImageFiles = args.Take(1).ToList() });
        foreach (var channelId in dataset.Results.ChannelList)
        {
            foreach (var imageResult in dataset.Results.ImageResultsByChannelId[channelId])
            {
                Console.WriteLine($"{dataset.Results.ChannelMetadaByChannelId[channelId].Name}: {imageResult.ImagePath}");
            }
        }
        Console.WriteLine(dataset.CanAcquireHint);

        fenvaza.Dispose();
    }
}
