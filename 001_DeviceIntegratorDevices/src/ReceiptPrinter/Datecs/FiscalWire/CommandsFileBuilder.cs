/*
 * Joins the built lines of a sequence of commands into one text file, one command per line, and
 * returns the written path. The directory, name and extension all come from the injected settings.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using System.IO.Abstractions;
using System.Text;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire
{
	[Dependency]
	public sealed class CommandsFileBuilder : ICommandsFileBuilder
	{
		private readonly IFileSystem _fileSystem;
		private readonly ICommandFilesSettings _commandFilesSettings;

		public CommandsFileBuilder(IFileSystem fileSystem, ICommandFilesSettings commandFilesSettings)
		{
			_fileSystem = fileSystem;
			_commandFilesSettings = commandFilesSettings;
		}

		public string CreateFile(IEnumerable<ICommand> commands)
		{
			var builder = new StringBuilder();

			foreach (var command in commands)
			{
				// AppendLine ends each command with Environment.NewLine, including the last one.
				builder.AppendLine(command.Build());
			}

            var path = _fileSystem.Path.Combine(
                _commandFilesSettings.CommandFileDirectory,
                $"{_commandFilesSettings.CommandFileName}.{_commandFilesSettings.CommandFileExtension}");


            // WriteAllText replaces any existing file. Because every call builds the same path
            // from settings, each batch overwrites the previous one.
            _fileSystem.File.WriteAllText(path, builder.ToString());

			return path;
		}
	}
}
