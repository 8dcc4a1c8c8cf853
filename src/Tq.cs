// Tq is the DeviceRGB colour space: the name that the appearance code uses for DeviceRgbColorSpace.
global using Tq = DeviceRgbColorSpace;
