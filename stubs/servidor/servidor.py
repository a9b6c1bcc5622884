#!/usr/bin/env python3
"""Stand-in for the HR update server https://actualizaciones.example, which cannot be had here.

It serves one folder:
  POST /api/acceso      JSON {"emlUsr": ..., "uidUsr": ...}: answers 200 with a fresh token in Set-Cookie
  GET  /versiones.csv   the folder's versiones.csv
  GET  /<path>/<RUT>    the package file <path> of the folder (the last segment is the customer's RUT),
                        only to a request whose "Authorization: Bearer" carries a token this server issued.
Usage: servidor.py FOLDER [--puerto N] [--cert CERT --clave KEY]   (with --cert it speaks https)
"""
import argparse
import json
import os
import secrets
import ssl
import sys
import threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import unquote, urlparse

tokens = set()
tokens_lock = threading.Lock()


class Manejador(BaseHTTPRequestHandler):
    carpeta = "."

    def responder(self, codigo, cuerpo=b"", cabeceras=()):
        self.send_response(codigo)
        for nombre, valor in cabeceras:
            self.send_header(nombre, valor)
        self.send_header("Content-Length", str(len(cuerpo)))
        self.end_headers()
        self.wfile.write(cuerpo)

    def do_POST(self):
        if urlparse(self.path).path != "/api/acceso":
            return self.responder(404)
        largo = int(self.headers.get("Content-Length") or 0)
        try:
            credenciales = json.loads(self.rfile.read(largo) or b"{}")
        except ValueError:
            return self.responder(400)
        if not credenciales.get("emlUsr") or not credenciales.get("uidUsr"):
            return self.responder(401)
        token = secrets.token_hex(16)
        with tokens_lock:
            tokens.add(token)
        self.responder(200, b'{"err":false}', [("Content-Type", "application/json"),
                                                ("Set-Cookie", "token=" + token + "; Path=/; HttpOnly")])

    def archivo(self, ruta):
        ruta = os.path.normpath(os.path.join(self.carpeta, ruta.lstrip("/")))
        if os.path.commonpath([ruta, self.carpeta]) == self.carpeta and os.path.isfile(ruta):
            return ruta
        return None

    def do_GET(self):
        ruta = unquote(urlparse(self.path).path)
        if ruta == "/versiones.csv":
            encontrado = self.archivo(ruta)
        else:
            autorizacion = self.headers.get("Authorization", "")
            with tokens_lock:
                autorizado = autorizacion.startswith("Bearer ") and autorizacion[7:].strip() in tokens
            if not autorizado:
                return self.responder(401)
            encontrado = self.archivo(ruta) or self.archivo(ruta.rstrip("/").rsplit("/", 1)[0] if ruta.count("/") > 1 else "")
        if not encontrado:
            return self.responder(404)
        with open(encontrado, "rb") as f:
            self.responder(200, f.read(), [("Content-Type", "application/octet-stream")])


def main():
    argumentos = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    argumentos.add_argument("carpeta")
    argumentos.add_argument("--puerto", type=int, default=443)
    argumentos.add_argument("--direccion", default="127.0.0.1")
    argumentos.add_argument("--cert")
    argumentos.add_argument("--clave")
    opciones = argumentos.parse_args()
    Manejador.carpeta = os.path.abspath(opciones.carpeta)
    servidor = ThreadingHTTPServer((opciones.direccion, opciones.puerto), Manejador)
    if opciones.cert:
        contexto = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
        contexto.load_cert_chain(opciones.cert, opciones.clave)
        servidor.socket = contexto.wrap_socket(servidor.socket, server_side=True)
    print("servidor de actualizaciones en", opciones.direccion, opciones.puerto, "carpeta", Manejador.carpeta, flush=True)
    servidor.serve_forever()


if __name__ == "__main__":
    sys.exit(main())
